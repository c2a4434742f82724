using UnityEngine;

/// <summary>
/// Log switch for the app: RegisterSYVEREL turns it on for the Dev build only.
/// </summary>
public static class Debuger
{
    public static bool EnableLog = true;
    public static bool EnableLogOnScreen = false;

    public static void Log(object message)
    {
        if (EnableLog)
        {
            Debug.Log(message);
        }
    }

    public static void LogWarning(object message)
    {
        if (EnableLog)
        {
            Debug.LogWarning(message);
        }
    }

    public static void LogError(object message)
    {
        if (EnableLog)
        {
            Debug.LogError(message);
        }
    }
}
