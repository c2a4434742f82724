// Stand-in for the TalkingData analytics plug-in: prints each call.
using UnityEngine;

/// <summary>
/// Each call only prints here; TalkingData sends them to its service.
/// </summary>
public static class TalkingDataPlugin
{
    public static void SetLogEnabled(bool enable)
    {
        Debug.Log("TalkingData SetLogEnabled " + enable);
    }

    public static void SetExceptionReportEnabled(bool enable)
    {
        Debug.Log("TalkingData SetExceptionReportEnabled " + enable);
    }

    public static void SessionStarted(string appKey, string channelId)
    {
        Debug.Log("TalkingData SessionStarted " + appKey + " " + channelId);
    }

    public static void SessionStoped()
    {
        Debug.Log("TalkingData SessionStoped");
    }

    public static void TrackEvent(string actionId)
    {
        Debug.Log("TalkingData TrackEvent " + actionId);
    }
}
