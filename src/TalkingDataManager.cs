using UnityEngine;

public class TalkingDataManager : MonoBehaviour {
    public VersionType versionType;//版本类型

    public GameObject toWebBtn;//点击网址


    /// <summary>
    /// 编辑状态下的平台类型，xcode打包下该变量无效
    /// </summary>
    public PlatformType platformType = PlatformType.PC;
    /// <summary>
    /// 测试版key
    /// </summary>
    public string talkingDataAppKey_Beta = "YOUR_TALKINGDATA_BETA_APP_KEY";

    /// <summary>
    /// 正式版key
    /// </summary>
    public string talkingDataAppKey_Official = "YOUR_TALKINGDATA_OFFICIAL_APP_KEY";


    private string TalkingDataId;
    // Use this for initialization
    void Start () {

        // Assigning with = replaces any click handler already on this button's listener.
        UIEventListener.Get(toWebBtn).onClick = ClickBtn;

       // Any value other than Beta selects the official key.
       if (versionType == VersionType.Beta) {
            TalkingDataId = talkingDataAppKey_Beta;
        }
        else {
            TalkingDataId = talkingDataAppKey_Official;
        }

        TalkingDataPlugin.SetLogEnabled(true);//启用TalkingData Log
        TalkingDataPlugin.SetExceptionReportEnabled(true);//启用异常报告
        // The channel is sent as the enum's number in text, e.g. PC gives "100" and DevXiaomi
        // gives "7".
        TalkingDataPlugin.SessionStarted(TalkingDataId, ((int)platformType).ToString());
    }
	
	void OnDestroy() {
        TalkingDataPlugin.SessionStoped();
    }
	
	/// <summary>
	/// Pausing stops the session, and resuming starts it again with the key and channel chosen in
	/// Start.
	/// </summary>
	void OnApplicationPause(bool isPause) {
        if (isPause)
        {
            TalkingDataPlugin.SessionStoped();
        }
        else
        {
            TalkingDataPlugin.SessionStarted(TalkingDataId, ((int)platformType).ToString());
        }
    }


    /// <summary>
    /// 平台类型
    /// </summary>
    public enum PlatformType
    {
        /// <summary>
        /// These numbers are reported as the channel id.
        /// </summary>
        Ios = 1,//App Store和TestFlight
        Tencent = 2,//Tencent贴吧客户端
        BrisaBex = 3,
        Dev360 = 4,//360助手
        DevBaidu = 5,//百度助手
        DevWandoujia = 6,//豌豆荚
        DevXiaomi = 7,//小米
        DevHuaWei = 8,//华为
        DevMeiZu = 9,//魅族
        DevVivo = 10,//Vivo
        DevLenovo = 11,//联想助手
        PC = 100//编辑状态下的平台类型
    }

    /// <summary>
    /// 版本类型
    /// </summary>
    public enum VersionType
    {
        Beta = 0,//测试版本
        Official = 1//最终发布版本
    }

    //点击网址
    public void ClickBtn(GameObject btn)
    {
        Application.OpenURL("http://www.studio.example/");
    }

}
