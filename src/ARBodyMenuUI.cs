/*
 * Runs the main menu scene: it attaches NGUI press handlers to lists of buttons, routes each press
 * by the button's GameObject name to a handler, and moves between menu parts by rotating the "Sea"
 * object. partDic, built from partList during Start, is the shared lookup that every handler uses
 * to find parts by name, so it must be filled before any press arrives. canClick gates both click
 * routers and is cleared while a sea rotation or a book selection runs. At start it may fetch a
 * JSON document holding a share URL and version numbers, and it shows the update part when the
 * server version is higher. It also reads phone and code input for registration and starts WeChat
 * sharing through other managers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using cn.sharesdk.unity3d;
using MMT;
using LitJson;

public class ARBodyMenuUI : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so other scripts see null whenever no menu object
    /// exists.
    /// </summary>
    public static ARBodyMenuUI Instance;

    /// <summary>
    /// Static and keyed by each part's GameObject name. It is rebuilt in ARBodyMenuUIInit on every
    /// Start and emptied in OnDestroy. Dictionary.Add throws on a duplicate key, so every entry in
    /// partList needs a distinct name.
    /// </summary>
    public static Dictionary<string, GameObject> partDic;
    public List<GameObject> partList;
    /// <summary>
    /// Names must split on '_' into at least three pieces with "Table" first, such as
    /// "Table_2_EarlyEducation"; ClickTypeBtn indexes names[2] without a length check.
    /// </summary>
    public List<GameObject> tableList;
    public List<GameObject> pageList;
    /// <summary>
    /// Each name has the form "ARBook_&lt;n&gt;_&lt;key&gt;". The whole name is the scene to load,
    /// &lt;n&gt; picks the book texture and &lt;key&gt; picks the sound.
    /// </summary>
    public List<GameObject> bookList;
    /// <summary>
    /// Indices matter: entries 3 and 4 are hidden when WeChat is not installed, and entry 0 is run
    /// as the start button when ToAuth is set.
    /// </summary>
    public List<GameObject> btnsList;
    public bool canClick = true;
    /// <summary>
    /// Static, so it survives a scene reload. When true at Start, the start sequence runs on
    /// btnsList[0] automatically, and the flag is then reset.
    /// </summary>
    public static bool ToAuth = false;

    /// <summary>
    /// Local y positions. ClickTableBtn raises the selected table button to moreTableBtnUp, and
    /// SetTableBtnDown puts all of them at moreTableBtnDown.
    /// </summary>
    public float moreTableBtnUp = 250;
    public float moreTableBtnDown = 218;

    /// <summary>
    /// Degrees turned per frame by RotateSea. With the 90 degree turns used here and a speed of 10,
    /// a turn takes 9 frames.
    /// </summary>
    public float seaRotateSpeed = 10;

    /// <summary>
    /// This field and the next two are reassigned by path lookups in ARBodyMenuUIInit, so values
    /// set in the inspector are replaced.
    /// </summary>
    public MobileMovieTexture movieTexture;
    public GameObject showVideoPage;
    public GameObject mainCma;
    public UITexture videoCtrlBtnTexture;
    public Transform UIRoot;
    private Transform mRegisterBtn;

    /// <summary>
    /// Toggled together with mainCma by ShowHideMainCma, so the background music stops whenever the
    /// main camera is hidden.
    /// </summary>
    private AudioSource bGMusicSpeaker;
    /// <summary>
    /// Filled from the server JSON by checkVersion, which sets only the URL of the current
    /// platform; ClickUpdateBtn opens that URL.
    /// </summary>
    public class Version
    {
        public string name;
        public string and_version;
        public string ios_version;
        public string and_url;
        public string ios_url;
    }
    public Version version = new Version();

	// Use this for initialization
    void Awake()
    {
        Instance = this;
    }
	void Start () {
        if (!IOSPlugin.IsWXAppInstalled())
        {
            btnsList[3].SetActive(false);
            btnsList[4].SetActive(false);
        }
        // The path must exist in the scene, otherwise GetComponent is called on null and Start
        // stops here.
        bGMusicSpeaker = GameObject.Find("StaticGameObject/BGMusicSpeaker").GetComponent<AudioSource>();
        // Uses the share URL cached by an earlier checkVersion until a fresh one arrives.
        if (PlayerPrefs.HasKey("ShareUrl"))
        {
            ARBodyInfoManager.Instance.info.shareurl = PlayerPrefs.GetString("ShareUrl");
        }
        // Must run before the ToAuth branch below, because ClickStartBtn reaches ShowPart, which
        // reads partDic.
        ARBodyMenuUIInit();

        // checkVersion clears isCheckVersion as soon as the request returns, so the check runs
        // once each time the flag is set elsewhere.
        if (ARBodyInfoManager.Instance.isCheckVersion)
        {
            StartCoroutine(checkVersion());
        }
        if (ToAuth)
        {
            StartCoroutine(ClickStartBtn(btnsList[0]));
            ToAuth = false;
        }
	}
    void OnDestroy()
    {
        Instance = null;
        // partDic is static, so without this clear it would keep references to destroyed parts
        // until the next init replaces it.
        partDic.Clear();
    }

#region RgisterSDK

    /// <summary>
    /// Assigning onPress replaces any handler already on each button rather than adding to it.
    /// Buttons whose GameObject names match no case are still wired and simply do nothing.
    /// </summary>
    private void ARBodyMenuUIInit()
    {
        partDic = new Dictionary<string, GameObject>();
        foreach (GameObject part in partList)
        {
            partDic.Add(part.name, part);
        }

        foreach (GameObject btn in tableList)
        {
            // Table and book buttons share one handler, and ClickTypeBtn tells them apart by the
            // name prefix.
            UIEventListener.Get(btn).onPress = ClickTypeBtn;
        }
        foreach (GameObject btn in bookList)
        {
            UIEventListener.Get(btn).onPress = ClickTypeBtn;
        }
        foreach (GameObject btn in btnsList)
        {
            UIEventListener.Get(btn).onPress = ClickBtn;
            if (btn.name == "Registered_button")
            {
                mRegisterBtn = btn.transform;
            }
        }
        movieTexture = GameObject.Find("UI Root").transform.FindChild("Sea/Part_2_Help/Windows/Content/Table/BBPlane").GetComponent<MobileMovieTexture>();
        // The finish handler only writes a log entry.
        movieTexture.onFinished += OnFinished;
        showVideoPage = GameObject.Find("UI Root").transform.FindChild("Sea/Part_2_Help/Windows/Content/Table/ShowVideoPage").gameObject;
        videoCtrlBtnTexture = GameObject.Find("UI Root").transform.FindChild("Sea/Part_2_Help/Windows/Content/Table/VideoCtrlBtn").GetComponent<UITexture>();
    }

    public void ShowHideMainCma(bool isShow)
    {
        // Disables the music AudioSource and the main camera while overlays such as the verify
        // page, sharing or the update part are shown; passing true restores both.
        bGMusicSpeaker.enabled = isShow;
        mainCma.SetActive(isShow);
    }

    private void CloseVerifyCallBack()
    {
        ShowHideMainCma(true);
    }
    /// <summary>
    /// NGUI onPress fires with state true on press and false on release, so only the press is
    /// handled, and it is ignored while canClick is false. The click sound plays before the switch,
    /// even for names that match no case. Routing depends on btn.name, so renaming a GameObject
    /// silently cuts it off from its handler.
    /// </summary>
    public void ClickBtn(GameObject btn, bool state)
    {
        if (!state||!canClick)
            return;
        AudioClip clip = Resources.Load<AudioClip>("AREffectSounds/Click2");
        SoundManager.Instance.PlayEffectSound(clip);
        switch (btn.name)
        {
            case "ReturnBtn":
                ClickReturnBtn();
                break;
            case "StartBtn":
                StartCoroutine(ClickStartBtn(btn));
                break;
            case "MoreBtn":
                ClickMoreBtn(btn);
                ShowHideMainCma(false);
                break;
            case "HelpBtn":
                ClickHelpBtn(btn);
                break;
            case "WeChatBtn":
                ShowHideMainCma(false);
                // The share runs only if VerifyManager invokes the success callback; the close
                // callback restores the camera.
                VerifyManager.ShowVerifyPage(ClickWeChatBtn, CloseVerifyCallBack);
                break;
            case "MomentsBtn":
                ShowHideMainCma(false);
                VerifyManager.ShowVerifyPage(ClickMomentsBtn,CloseVerifyCallBack);
                break; 
            case "FindOutMoreBtn":
                ClickFindOutMoreBtn(btn);
                break;
            case "MoreReturnBtn":
                // Turns z by +90 from the More part, which sits at -90, back to the Game part at
                // 0.
                StartCoroutine(RotateSea(btn, partDic["Part_4_More"], partDic["Part_1_Game"], new Vector3(0, 0, 90), seaRotateSpeed));
                break;
            case "VideoCtrlBtn":
                ClickVideoCtrlBtn();
                break;
            case "HelpReturnBtn":
                // Stops the help video before leaving, so it does not keep playing behind the Game
                // part.
                ResetVideo();
                StartCoroutine(RotateSea(btn, partDic["Part_2_Help"], partDic["Part_1_Game"], new Vector3(0, 0, -90), seaRotateSpeed));
                break;
            case "CancelBtn":
                ClickCancelBtn();
                break;
            case "UpdateBtn":
                ClickUpdateBtn();
                break;
            case "Registered_button":
                ShowRegisterVIP(true);
                break;
            case "CodesBtn":
                StartCoroutine(CountDown(btn));
                break;
            case "Button_yes":
                ButtonYesEvent();
                break;
            case "Button_no":
                // Closes whichever page is the button's parent; the follow-up actions below depend
                // on that parent's name.
                btn.transform.parent.gameObject.SetActive(false);
                if (btn.transform.parent.name == "VerificationPage1")
                {
                    ShowHideMainCma(true);
                }
                if (btn.transform.parent.name == "RegisteredPage2")
                {
                     ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.closeDownBrisaBexBtn);
                }


                break;
            case "CodesBtn_Verificaty":
                RegisterSYVEREL.Instance.ShowScanQRCode();
                break;
            case "ExperienceBtn":
                btn.transform.parent.gameObject.SetActive(false);
                // "1" selects the texture "UI/Book/Book1", and ChooseBooks waits for the
                // "ARBody_HandsAndFeet2" sound before loading the ARBook_1_HandsAndFeet scene.
                PlayJumpBookAni("1");
                ChooseBooks("ARBook_1_HandsAndFeet", "HandsAndFeet");
                ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.quickPlayBtn);
                break;
            case "DownloadBtn":
                Application.OpenURL(ARBodyInfo.BrisaBexPath);
                 ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.downBrisaBexBtn);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only lengths are checked: the phone label must hold exactly 11 characters and the code label
    /// exactly 6. On a mismatch the message goes to ErrorLabel and VIPRegister is not called.
    /// </summary>
    private void ButtonYesEvent()
    {
        UILabel numLabel = UIRoot.FindChild("Sea/RegisteredPage1/EnterBox1/Label").GetComponent<UILabel>();
        UILabel vcodeLabel = UIRoot.FindChild("Sea/RegisteredPage1/EnterBox2/Label").GetComponent<UILabel>();

        if (numLabel.text.Length != 11)
        {
            Debuger.LogWarning("手机号码规格错误");
            ShowRegisterErorrInfo("手机号码规格错误");
            return;
        }

        if (vcodeLabel.text.Length != 6)
        {
            Debuger.LogWarning("验证码错误");
            ShowRegisterErorrInfo("验证码错误");
            return;
        }

        RegisterSYVEREL.Instance.VIPRegister(numLabel.text, vcodeLabel.text);
    }

    public void ShowAuthPage(bool isShow)
    {
        UIRoot.FindChild("Sea/VerificationPage1").gameObject.SetActive(isShow);
    }
    /// <summary>
    /// The page is located through GameObject.Find("UI Root") while the labels are located through
    /// the UIRoot field. The error and both input labels are cleared on both opening and closing.
    /// </summary>
    public void ShowRegisterVIP(bool isShow)
    {
        GameObject.Find("UI Root").transform.FindChild("Sea/RegisteredPage1").gameObject.SetActive(isShow);
        UIRoot.FindChild("Sea/RegisteredPage1/ErrorLabel").GetComponent<UILabel>().text = string.Empty;
        UIRoot.FindChild("Sea/RegisteredPage1/EnterBox1/Label").GetComponent<UILabel>().text = string.Empty;
        UIRoot.FindChild("Sea/RegisteredPage1/EnterBox2/Label").GetComponent<UILabel>().text = string.Empty;
    }
    

    public void ShowAuthErorrInfo(string info)
    {
        UIRoot.FindChild("Sea/VerificationPage2").gameObject.SetActive(true);
        UIRoot.FindChild("Sea/VerificationPage2/Label1").GetComponent<UILabel>().text = info;
    }

    public void ShowRegisterErorrInfo(string info)
    {
        Debuger.LogWarning("错误: " + info);
        UIRoot.FindChild("Sea/RegisteredPage1/ErrorLabel").GetComponent<UILabel>().text = info;
    }

    /// <summary>
    /// Requests a verification code for the entered phone, then swaps the button for the sibling
    /// ReciprocalLable and counts down 60 to 0, one step per second, before swapping back. A phone
    /// shorter than 11 characters clears the input, shows the error and sends no request. This
    /// check accepts longer input, which ButtonYesEvent later rejects.
    /// </summary>
    IEnumerator CountDown(GameObject _btn)
    {
        var _numTex = UIRoot.FindChild("Sea/RegisteredPage1/EnterBox1/Label");
        var _ul = _numTex.GetComponent<UILabel>();
        if (_ul.text.Length < 11)
        {
            _ul.text = string.Empty;
            Debuger.LogError("手机号码输入错误");
            ShowRegisterErorrInfo("手机号码输入错误");
            yield break;
        }
        
        RegisterSYVEREL.Instance.GetVCode(_ul.text);
        int _count = 60;
        var _reciprocal = _btn.transform.parent.FindChild("ReciprocalLable");
        _btn.gameObject.SetActive(false);
        _reciprocal.gameObject.SetActive(true);

        var _label = _reciprocal.GetComponent<UILabel>();
        while (_count > 0)
        {
            yield return new WaitForSeconds(1);
            --_count;
            _label.text = _count.ToString();
        }

        _reciprocal.gameObject.SetActive(false);
        _btn.gameObject.SetActive(true);
    }
#endregion
    public void ClickTypeBtn(GameObject btn, bool state)
    {
        if (!state||!canClick)
            return;
        // For "Table_2_EarlyEducation" this gives {"Table","2","EarlyEducation"}, and
        // ClickTableBtn receives "2_EarlyEducation".
        string[] names = btn.name.Split('_');
        switch (names[0])
        {
            case "Table":
                //Play audio
                AudioClip clip;
                clip = Resources.Load<AudioClip>("AREffectSounds/Click2");
                SoundManager.Instance.PlayEffectSound(clip);
                // Table 2 also asks RegisterSYVEREL to check registration before the page is
                // shown.
                if (names[1] == "2")
                {
                    RegisterSYVEREL.Instance.CheckRegister();
                    ClickTableBtn(names[1] + "_" + names[2]);
                }
                else {
                   ClickTableBtn(names[1] + "_" + names[2]);
                }
                ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.selectTableBtn+'_'+names[1]);
                break;
            case "ARBook":
                // Left false here, which blocks further menu presses while the book sound plays
                // and the scene loads.
                canClick = false;
                PlayJumpBookAni(names[1]);
                ChooseBooks(btn.name,names[2]);
                ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.selectbookBtn + '_' + names[1]);
                break;
            default:
                break;
        }
    }
    public void ClickReturnBtn()
    {
        ShowHideMainCma(true);
        ResetMenu();
    }
    /// <summary>
    /// Hides every part through CommonUIManager and then shows the named one. An unknown name
    /// throws KeyNotFoundException.
    /// </summary>
    public void ShowPart(string partName) {
        CommonUIManager.Instance.HideChildGameObj(partList);
        partDic[partName].SetActive(true);
    }
    /// <summary>
    /// Activates the sibling StartBtnMask for the whole sequence and enables the Animator only
    /// while the button animation plays. Afterwards it opens the book chooser if
    /// RegisterSYVEREL.isAuth is set, or the verification page otherwise.
    /// </summary>
    public IEnumerator ClickStartBtn(GameObject btn) {
        btn.transform.parent.FindChild("StartBtnMask").gameObject.SetActive(true);
        btn.GetComponent<Animator>().enabled = true;
        yield return StartCoroutine(PlayBtnAni(btn));
        btn.GetComponent<Animator>().enabled = false;
        ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.startBtn);
        ShowHideMainCma(false);
        if (RegisterSYVEREL.isAuth)
        {
            ShowPart("Part_4_ChooesBook");
        }
        else {
            UIRoot.FindChild("Sea/VerificationPage1").gameObject.SetActive(true);
        }
        btn.transform.parent.FindChild("StartBtnMask").gameObject.SetActive(false);
    }
    public void ClickMoreBtn(GameObject btn)
    {
        ShowHideMainCma(false);
        // The rotation to the More part starts only after verification succeeds; closing the
        // verify page restores the camera instead.
        VerifyManager.ShowVerifyPage(() =>
        {
            if (CheckInfo.IsAndroid())
            {
                ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.menu_More);
            }
            else
            {
                ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.menu_More);
            }
            StartCoroutine(RotateSea(btn, partDic["Part_1_Game"], partDic["Part_4_More"], new Vector3(0, 0, -90), seaRotateSpeed));
        },CloseVerifyCallBack);
    }
    public void ClickHelpBtn(GameObject btn)
    {
        if (ARBodyInfoManager.Instance != null)
        {
            //IOS
            if (!CheckInfo.IsAndroid())
            {
                ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.menu_Help);
            }
            else
            {

                ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.menu_Help);
            }
        
        }
        // Turns z by +90 from the Game part to the Help part. RotateSea hides the camera during
        // this turn.
        StartCoroutine(RotateSea(btn, partDic["Part_1_Game"], partDic["Part_2_Help"], new Vector3(0, 0, 90), seaRotateSpeed));
    }
    public void ClickWeChatBtn()
    {
        ShowHideMainCma(true);
        Debuger.Log("分享到微信好友");
        if (ARBodyInfoManager.Instance != null)
        {
            //IOS
            if (!CheckInfo.IsAndroid())
            {
                ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.menu_WeChat);
                ARBodyInfoManager.Instance.PlatformStr = "微信";
                OnShareByPlatform(PlatformType.WeChat);
            }
            else
            {
                ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.menu_WeChat);
                ARBodyInfoManager.Instance.PlatformStr = "微信";
                OnShareByPlatform(PlatformType.WeChat);
            }
        }
    }
    public void ClickMomentsBtn()
    {
        ShowHideMainCma(true);
        Debuger.Log("分享到微信朋友圈");
        if (ARBodyInfoManager.Instance != null)
        {
            //IOS
            if (!CheckInfo.IsAndroid())
            {
                ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.menu_Moments);
                ARBodyInfoManager.Instance.PlatformStr = "微信";
                OnShareByPlatform(PlatformType.WeChatMoments);
            }
            else
            {
                ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.menu_Moments);
                ARBodyInfoManager.Instance.PlatformStr = "微信";
                OnShareByPlatform(PlatformType.WeChatMoments);
            }
        }
    }

    void OnShareByPlatform(PlatformType type)
    {
        // The failure callback is set before the share starts so that ShareFail can handle errors
        // from this call. The shared image is persistentDataPath + "/" + shareIconName + ".png".
        ARBodyInfoManager.Instance.shareSdkAction = ShareFail;
        ARBodyInfoManager.Instance.ShareToOther(4,type, Application.persistentDataPath + "/" + ARBodyInfoManager.Instance.info.shareIconName + ".png");
    }

    private void ShareFail(string msg)
    {
        // The logged message replaces each '*' with a newline, so the text splits into two lines.
        ARAlbumUI.Instance.ShowShareFailurePage();
        Debuger.Log("分享失败：" + string.Format("分享失败*请安装{0}后，重新分享", msg).Replace('*', '\n'));
    }
    /// <summary>
    /// 根据不同的定义码，点击不同的按钮的逻辑
    /// </summary>
    /// <param name="definiteName">0_AI,0_AR,1_ChildrensBooks...</param>
    public void ClickTableBtn(string definiteName)
    {
        // For "2_EarlyEducation" this lowers all table buttons, hides all pages, raises
        // Table_2_EarlyEducation to moreTableBtnUp and shows Page_2_EarlyEducation. Both children
        // must exist under Part_4_More.
        SetTableBtnDown();
        CommonUIManager.Instance.HideChildGameObj(pageList);
        Transform btnTran = partDic["Part_4_More"].transform.FindChild("Table_" + definiteName);
        Transform PageTran = partDic["Part_4_More"].transform.FindChild("Page_" + definiteName);
        btnTran.localPosition = new Vector3(btnTran.localPosition.x, moreTableBtnUp, btnTran.localPosition.z);
        PageTran.gameObject.SetActive(true);
    }
    public void ClickFindOutMoreBtn(GameObject btn)
    {
        Transform parent = btn.transform.parent;
        string url = null;
        // The URL is chosen by the name of the button's parent page, and each known page also
        // sends an event suffixed with its page number.
        switch (parent.name)
        {
            case "Page_1_ChildrensBooks":
                url = ARBodyStaticInfo.childrensBooksURL;
                ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.clickTableURLBtn + "_1");
                break;
            case "Page_2_EarlyEducation":
                url = ARBodyStaticInfo.earlyEducationURL;
                ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.clickTableURLBtn + "_2");
                break;
            case "Page_3_TreasureBox":
                url = ARBodyStaticInfo.treasureBoxURL;
                 ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.clickTableURLBtn + "_3");
                break;
            case "Page_4_ARMagicCard":
                url = ARBodyStaticInfo.arMagicCardURL;
                 ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.clickTableURLBtn + "_4");
                break;
            default:
                break;
        }
        Debuger.Log("parent.name: " + parent.name);
        Application.OpenURL(url);
    }
    /// <summary>
    /// Always hides the showVideoPage overlay. While the video plays, the press pauses the video
    /// and its audio and shows the Button_stop texture. Otherwise it clears the texture and either
    /// resumes a paused video or starts it with Play, and then plays the audio.
    /// </summary>
    public void ClickVideoCtrlBtn()
    {
        showVideoPage.SetActive(false);
        AudioSource audio = movieTexture.gameObject.GetComponent<AudioSource>();
        if (movieTexture.IsPlaying)
        {
            videoCtrlBtnTexture.mainTexture = PublicResPool.totalTexture2DsDic["Button_stop"];
            movieTexture.Pause = true;
            audio.Pause();
        }
        else
        {
            videoCtrlBtnTexture.mainTexture = null;
            if (!movieTexture.Pause)
            {
                movieTexture.Play();
            }

            else
                       {
                movieTexture.Pause = false;
            }
            audio.Play();
        }
    }
    void OnFinished(MobileMovieTexture sender)
    {
        Debug.Log(sender.Path + " has finished ");
    }
    /// <summary>
    /// Restores the overlay and stops both the video and its AudioSource, so the next visit to Help
    /// starts from a stopped video.
    /// </summary>
    public void ResetVideo()
    {
        showVideoPage.SetActive(true);
        movieTexture.Stop();
        //将视频的音乐关闭 
        movieTexture.gameObject.GetComponent<AudioSource>().Stop();
    }
    public void ChooseBooks(string bookName,string definiteName)
    {
        Debuger.Log("audio: ARBody_" + definiteName+"2");
        AudioClip clip;
        // The sound key is "ARBody_" + definiteName + "2", so "HandsAndFeet" gives
        // "ARBody_HandsAndFeet2". A missing key throws before any scene load starts.
        clip = PublicResPool.totalSoundsDic["ARBody_" + definiteName+"2"];
        SoundManager.Instance.PlayEffectSound(clip);
        // The scene load waits for the clip's length, so the sound finishes first.
        StartCoroutine(LoadScene(bookName, clip.length));
    }
    public IEnumerator LoadScene(string sceneName, float delayTime)
    {
        Debuger.Log("sceneName: " + sceneName +"- delayTime"+delayTime);
        yield return new WaitForSeconds(delayTime);
        SceneManager.Instance.LoadSceneByName(sceneName);
        Debuger.Log("sceneName: " + sceneName);
    }
    public void PlayJumpBookAni(string definiteName) {
        UITexture jumpBookTex = partDic["Part_6_JumpBook"].transform.FindChild("Book").GetComponent<UITexture>();
        // Loads from Resources at "UI/Book/Book" + definiteName, so "1" gives "UI/Book/Book1". The
        // part is shown even if the load returns null.
        Texture2D tex = Resources.Load<Texture2D>("UI/Book/Book" + definiteName);
        jumpBookTex.mainTexture = tex;
        partDic["Part_6_JumpBook"].SetActive(true);
    }

    #region 版本更新
    /// <summary>
    /// 访问APP商店
    /// </summary>
    /// <returns></returns>
    public IEnumerator checkVersion()
    {
        // platform is used only in the log line below.
        string platform = string.Empty;
        if (CheckInfo.IsAndroid())
        {
            platform = "and";
        }
        else
        {
            platform = "ios";
        }
        Debuger.Log(platform + "   " + ARBodyInfoManager.Instance.aRBodyDownUrl());
        using (WWW www = new WWW(ARBodyInfoManager.Instance.aRBodyDownUrl()))
        {
            Debuger.Log(www.url);
            yield return www;
            // Cleared whether or not the request failed, so a failed check is not retried while
            // the flag stays false.
            ARBodyInfoManager.Instance.isCheckVersion = false;
            if (www.error != null)
            {
                Debuger.Log(www.error);
            }
            else
            {
                // A missing key, a bad JSON body or a malformed version string all land in the
                // catch block. The share URL is saved before the version keys are read, so a later
                // failure still keeps the new share URL.
                try
                {
                    JsonData data = JsonMapper.ToObject(www.text);//将 www.text解析成JsonData
                    ARBodyInfoManager.Instance.info.shareurl = data["share_url"].ToString();
                    PlayerPrefs.SetString("ShareUrl", ARBodyInfoManager.Instance.info.shareurl);
                    Debuger.Log("分享URL： " + ARBodyInfoManager.Instance.info.shareurl);

                    string curVer;
                    string ver;
                    if (CheckInfo.IsAndroid())
                    {

                        curVer = ARBodyInfoManager.Instance.info.versionNumberANDROID;//获得 版本
                        ver = data["and_version"].ToString();//获得 and 版本

                        Debug.Log(data["and_url"].ToString());
                        version.and_url = data["and_url"].ToString();//获得and 下载 地址
                    }
                    else {

                        curVer = ARBodyInfoManager.Instance.info.versionNumberiOS;//获得 版本
                        ver = data["ios_version"].ToString();//获得 ios 版本
                        version.ios_url = data["ios_url"].ToString();//获得ios下载地址
                    }

                    if (!CheckVersion(curVer, ver))//判断 版本
                    {
                        Debuger.Log("不需要更新");
                    }
                    else
                    {
                        Debuger.Log("需要更新");
                        // Shows the update prompt and hides the main camera and music until Cancel
                        // or Update is pressed.
                        partDic["Part_5_Update"].SetActive(true);
                        ShowHideMainCma(false);
                    }
                }
                catch
                {
                    Debuger.Log("错误json");
                }
            }
        }
    }

    /// <summary>
    /// Splits both strings on '.', parses the first three parts as integers and compares them in
    /// order. The result is true only when the server value is higher at the first part that
    /// differs. For local "1.2.9" and server "1.3.0", the majors are equal and 3 &gt; 2, so an
    /// update is needed. The comparison is numeric, so "1.10.0" counts as higher than "1.9.0".
    /// Fewer than three parts throws IndexOutOfRangeException, non-numeric parts throw
    /// FormatException, and parts after the third are ignored.
    /// </summary>
    public static bool CheckVersion(string localVersion, string serverVersion)
    {
        Debuger.Log("本地：" + localVersion);
        Debuger.Log("服务端" + serverVersion);
        bool needUpdate = false;
        string[] localArray = localVersion.Split('.');
        string[] serverArray = serverVersion.Split('.');

        int local_1 = int.Parse(localArray[0]);
        int local_2 = int.Parse(localArray[1]);
        int local_3 = int.Parse(localArray[2]);

        int server_1 = int.Parse(serverArray[0]);
        int server_2 = int.Parse(serverArray[1]);
        int server_3 = int.Parse(serverArray[2]);

        if (server_1 > local_1)
        {
            needUpdate = true;
        }
        else if (server_1 == local_1)
        {
            if (server_2 > local_2)
            {
                needUpdate = true;
            }
            else if (server_2 == local_2)
            {
                if (server_3 > local_3)
                {
                    needUpdate = true;
                }
                else if (server_2 == local_2)
                {
                    needUpdate = false;
                }
                else
                {
                    needUpdate = false;
                }
            }
            else
            {
                needUpdate = false;
            }
        }
        else
        {
            needUpdate = false;
        }

        return needUpdate;
    }

    public void ClickCancelBtn()
    {
        ShowHideMainCma(true);
        partDic["Part_5_Update"].SetActive(false);
    }

    /// <summary>
    /// Hides the prompt and opens the platform's stored URL. The camera and music stay hidden.
    /// </summary>
    public void ClickUpdateBtn()
    {
        partDic["Part_5_Update"].SetActive(false);
        if (CheckInfo.IsAndroid())
        {
            Application.OpenURL(version.and_url);
        }
        else
        {
            Application.OpenURL(version.ios_url);
        }

    }
    #endregion

    #region 坐标，移动，动画

    public void SetTableBtnDown()
    {
        foreach (GameObject btn in tableList)
        {
            btn.transform.localPosition = new Vector3(btn.transform.localPosition.x, moreTableBtnDown, btn.transform.localPosition.z);
        }
    }

    /// <summary>
    /// Blocks clicks, plays the button animation, hides the "Btn" child of the source part, then
    /// turns Sea by speed times each axis share every frame until the largest absolute component is
    /// used up. After the loop it snaps Sea to the destination's exact angle, shows the
    /// destination's "Btn" child and enables clicks again. With a speed of 20, a 90 degree turn
    /// runs 5 frames and overshoots to 100 degrees, and the snap then sets it to exactly 90.
    /// </summary>
    public IEnumerator RotateSea(GameObject btn, GameObject from, GameObject to, Vector3 rotate, float speed)
    {
        canClick = false;
        yield return StartCoroutine(PlayBtnAni(btn));
        from.transform.FindChild("Btn").gameObject.SetActive(false);
        GameObject sea = GameObject.Find("Sea");
        float x = Mathf.Abs( rotate.x);
        float y = Mathf.Abs( rotate.y);
        float z = Mathf.Abs( rotate.z);
        float max = Mathf.Max(new float[]{x,y,z});
        if (max == 0)
        {
            yield return null;
        }
        float deltaX = 0;
        float deltaY = 0;
        float deltaZ = 0;
        if (rotate.x != 0)
        {
             // Dividing the signed component by max gives each axis its share of the step; for
             // rotate (0,0,-90) max is 90 and deltaZ is -1, so each frame turns z by -speed.
             deltaX = rotate.x / max;
        }
        if (rotate.y != 0)
        {
            deltaY = rotate.y / max;
        }
        if (rotate.z != 0)
        {
            deltaZ = rotate.z / max;
        }
        float countDown = Mathf.Abs(max);
        while (countDown>0)
        {
            sea.transform.Rotate(new Vector3(speed*deltaX, speed * deltaY, speed * deltaZ));
            countDown -= (speed);
            // With a 90 degree turn, countDown is already 80 after the first frame, so for HelpBtn
            // the camera is hidden from the first frame.
            if (countDown < 100 && btn.name == "HelpBtn")
            {
                ShowHideMainCma(false);
            }
            yield return null;
        }
        // The absolute angles here override whatever the per-frame steps added up to. Arriving at
        // More preselects table 2, and arriving at Help resets the video button to Button_start
        // and shows the overlay.
        switch (to.name)
        {
            case "Part_1_Game":
                sea.transform.localEulerAngles = Vector3.zero;
                break;
            case "Part_2_Help":
                sea.transform.localEulerAngles = new Vector3(0, 0, 90);
                videoCtrlBtnTexture.mainTexture = PublicResPool.totalTexture2DsDic["Button_start"];
                showVideoPage.SetActive(true);
                break;
            case "Part_4_More":
                sea.transform.localEulerAngles = new Vector3(0, 0, -90);
                ClickTableBtn("2_EarlyEducation");
                break;
            default:
                break;
        }
        to.transform.FindChild("Btn").gameObject.SetActive(true);
        canClick = true;
        // Only the two return buttons restore the camera; forward turns leave it as the callers
        // set it.
        if (btn.name == "MoreReturnBtn" || btn.name == "HelpReturnBtn")
        {
            ShowHideMainCma(true);
        }
    }
    public IEnumerator PlayBtnAni(GameObject btn)
    {
       
        // Waits for the length reported by layer 0's current state info, right after Play is
        // requested.
        btn.GetComponent<Animator>().Play("ARBodyBtn_1");
        float time =btn.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(time);

    }
    /// <summary>
    /// Sets every part directly under "Sea" active and every other part inactive, which returns the
    /// menu to its base layout.
    /// </summary>
    public void ResetMenu() {
        foreach (GameObject part in partList)
        {
            if (part.transform.parent.name != "Sea")
            {
                part.SetActive(false);
            }
            else {
                part.SetActive(true);
            }
        }
    }
    #endregion
}
