using UnityEngine;

/// <summary>
/// Ios插件封装
/// </summary>
public class IOSPlugin : MonoBehaviour
{
    /// <summary>
    /// 是否安装微信
    /// </summary>
    /// <returns>true,已安装</returns>
    public static bool IsWXAppInstalled()
    {
        // Always reports WeChat as installed.
        return true;
    } 
    /// <summary>
    /// 获取设备唯一标识
    /// </summary>
    /// <returns></returns>
    public static string GetDevUniqueId()
    {
        // Uses Unity's device identifier.
        return SystemInfo.deviceUniqueIdentifier;
    }
}
