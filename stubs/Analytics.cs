// Stand-ins for the analytics SDKs: TalkingData (TalkingDataPlugin) and ReYun (Tracking). There is
// no analytics service, so each call is logged with its arguments through Debug.Log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class TalkingDataPlugin
{
    public static void SessionStarted(string appKey, string channelId) => Debug.Log("TalkingData.SessionStarted " + appKey + " " + channelId);

    public static void SessionStoped() => Debug.Log("TalkingData.SessionStoped");

    public static void SetLogEnabled(bool enable) => Debug.Log("TalkingData.SetLogEnabled " + enable);

    public static void SetExceptionReportEnabled(bool enable) => Debug.Log("TalkingData.SetExceptionReportEnabled " + enable);

    public static void TrackEvent(string eventId) => Debug.Log("TalkingData.TrackEvent " + eventId);

    public static void TrackEventWithParameters(string eventId, string eventLabel, Dictionary<string, object> parameters)
    {
        string list = parameters == null ? "" : string.Join(",", parameters.Select(p => p.Key + "=" + p.Value));
        Debug.Log("TalkingData.TrackEventWithParameters " + eventId + " " + eventLabel + " {" + list + "}");
    }
}

public class Tracking
{
    private static readonly Tracking instance = new Tracking();

    public static Tracking Instance => instance;

    public void init(string appKey, string channelId) => Debug.Log("ReYun.init " + appKey + " " + channelId);

    public void setEvent(string eventName) => Debug.Log("ReYun.setEvent " + eventName);
}
