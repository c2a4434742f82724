using UnityEngine;
using System.Collections;

[RequireComponent(typeof(UIFont))]
public class ARBodyFont : MonoBehaviour
{
    public string fontPath = string.Empty;

    private string fullPath = string.Empty;
    private string platformUrl = string.Empty;
    private string PlatformUrl         //PlatformUrl
    {
        get
        {
#if UNITY_EDITOR
  platformUrl = "Android";
#elif UNITY_ANDROID
        platformUrl = "Android";
#elif UNITY_IPHONE
        platformUrl = "IOS";
#endif

            return platformUrl;
        }
    }

    private void Reset()
    {
        fontPath = "Fonts/" + name + ".assetbundle";
    }

    void Awake()
    {
        Caching.CleanCache();

#if UNITY_EDITOR || UNITY_STANDALONE_WIN
        fullPath = "file://" + Application.dataPath + "/AssetBundles/";
#elif UNITY_ANDROID
        fullPath = "jar:file://" + Application.dataPath + "!/assets/";
#elif UNITY_IPHONE
        fullPath = "file://" + Application.dataPath +"/StreamingAssets/";
#endif

        fullPath = fullPath + PlatformUrl + "/" + fontPath;
    }

    IEnumerator Start()
    {
        WWW www = new WWW(fullPath);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debuger.LogError(string.Format("Font loaded failure ! Path:{0}", fullPath));
        }
        else
        {
            AssetBundle bundle = www.assetBundle;
            Font font = bundle.LoadAsset(name) as Font;
            if (font == null) Debuger.LogError(string.Format("Null font found! Url:{0}", www.url));

            GetComponent<UIFont>().dynamicFont = font;
            bundle.Unload(false);
        }

        www.Dispose();
        www = null;
    }
}
