using System.Collections;
using System.IO;
using UnityEngine;
using cn.sharesdk.unity3d;

/// <summary>
/// Singleton kept across scenes: the app's settings, its analytics events and sharing through
/// the ShareSDK component on the same object.
/// </summary>
public class ARBodyInfoManager : MonoBehaviour
{
    public static ARBodyInfoManager Instance = null;

    public enum BookType
    {
        Dev,
        Release
    }

    public delegate void ShareSdkAction(string msg);
    public ShareSdkAction shareSdkAction;

    public ARBodyInfo info = new ARBodyInfo();
    public bool isCheckVersion = true;
    public string PlatformStr = string.Empty;
    public string versionUrl = "http://api.arbook-service.example/version";

    private ShareSDK shareSdk;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);

        shareSdk = GetComponent<ShareSDK>();
        shareSdk.shareHandler = OnShareResult;
    }

    void Start()
    {
        // The menu's web-page share sends this file as its icon.
        string iconPath = Application.persistentDataPath + "/" + info.shareIconName + ".png";
        if (!File.Exists(iconPath))
        {
            Texture2D icon = Resources.Load<Texture2D>(info.shareIconName);
            File.WriteAllBytes(iconPath, icon.EncodeToPNG());
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public string aRBodyDownUrl()
    {
        return versionUrl;
    }

    public void TrackEvent(string eventName)
    {
        TalkingDataPlugin.TrackEvent(eventName);
    }

    /// <summary>
    /// contentType 2 shares the image at imagePath; 4 shares info.shareurl as a web page with that
    /// image as its icon.
    /// </summary>
    public void ShareToOther(int contentType, PlatformType platform, string imagePath)
    {
        ShareContent content = new ShareContent();
        content.SetShareType(contentType);
        content.SetImagePath(imagePath);
        if (contentType == 4)
        {
            content.SetUrl(info.shareurl);
        }
        shareSdk.ShareContent(platform, content);
    }

    void OnShareResult(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Fail && shareSdkAction != null)
        {
            shareSdkAction(PlatformStr);
        }
    }
}
