using UnityEngine;

public class CheckInfo
{
    public static bool IsAndroid()
    {
        bool isAndroid = true;
#if UNITY_EDITOR || UNITY_STANDALONE_WIN
        isAndroid = true;

#elif UNITY_IPHONE
        isAndroid = false;
#elif UNITY_ANDROID
        isAndroid = true;
#endif
        return isAndroid;
    }
}
