/*
 * Sends analytics events to TalkingData and Tracking, and also to the Firebase and Facebook Java
 * plugins when their class handles are set. InitAppConfig starts Tracking and then calls Init,
 * which opens the TalkingData session and pushes the stored user label. Every event goes through
 * trackEvent, and OnDestroy closes the session. The user label is the value ConfigManager last
 * saved in PlayerPrefs, so it reflects the last remote config that loaded.
 */
using AlroZa;
using RenteNor.Config;
using RenteNor.Utils;
using System.Collections.Generic;
using UnityEngine;
using XLua;

[LuaCallCSharp(GenFlag.No)]
public class DataTrackingManager : SingletonMonoBehaviour<DataTrackingManager>
{
    private AndroidJavaClass firebasePlugin;
    private AndroidJavaClass facebookPlugin;
    public DataTrackingManager() { }

    public void InitAppConfig()
    {
        Tracking.Instance.init(Constant.ReYunKey,"_default_");
        Init(Constant.TalkingDataKey, Constant.F);
    }

    public void Init(string talkingDataKey, string channelID)
    {
        TalkingDataPlugin.SessionStarted(talkingDataKey, channelID);
        TalkingDataPlugin.SetLogEnabled(true);
        TalkingDataPlugin.SetExceptionReportEnabled(true);
        // UpdateUserLabel reads only the persisted label, so on a first run, before any config has
        // loaded, the label is empty and nothing is sent.
        UpdateUserLabel();
    }

    public void UpdateUserLabel()
    {
        string userLabel = ConfigManager<IGameConfig>.GetUserLabel();

        // The Firebase user property is skipped when the label is empty or the plugin handle is
        // unset.
        if (!string.IsNullOrEmpty(userLabel) && firebasePlugin != null)
        {
            firebasePlugin.CallStatic("setUserProperty", userLabel, "UserABTag");
        }
    }

    private void OnDestroy()
    {
        TalkingDataPlugin.SessionStoped();
        Debug.Log("onDestroy");
    }

    public void SetTrackEvent(string eventName)
    {
        Dictionary<string, string> parameters = DeviceInfo.Instance.GetBaseParameters();
        trackEvent(eventName, parameters);
    }

    public void SetTrackEventArgs(string eventName, string key, string value)
    {
        trackEvent(eventName, new Dictionary<string, string>() { { key, value } });
    }
    /// <summary>
    /// Builds two forms of the parameters: a JSON string for the Java plugins and an object
    /// dictionary for TalkingData. With null parameters, paramsString stays null and TalkingData
    /// gets the plain call without a label.
    /// </summary>
    public void trackEvent(string eventName, Dictionary<string, string> parameters = null)
    {
        string paramsString = null;
        Dictionary<string, object> dicObject = new Dictionary<string, object>();
        if (parameters != null)
        {
            paramsString = GameUtils.DictionaryToJson(parameters);
            foreach (KeyValuePair<string, string> kvp in parameters)
            {
                // Null values become empty strings so TalkingData never gets a null value.
                dicObject[kvp.Key] = kvp.Value == null ? string.Empty : kvp.Value;
            }
        }

        Debug.Log("+++++++++++++++++++++trackEvent:" + eventName + ", params:" + paramsString);

        string userLabel = ConfigManager<IGameConfig>.GetUserLabel();
        if (userLabel == null)
        {
            userLabel = string.Empty;
        }

        if (parameters != null)
            TalkingDataPlugin.TrackEventWithParameters(eventName, userLabel, dicObject);
        else
            TalkingDataPlugin.TrackEvent(eventName);

        // Tracking receives only the event name; the parameters are not passed on.
        Tracking.Instance.setEvent(eventName);

        if (firebasePlugin != null)
        {
            firebasePlugin.CallStatic("logEvent", eventName, paramsString);
        }

        if (facebookPlugin != null)
        {
            facebookPlugin.CallStatic("logEvent", eventName, paramsString);
        }
    }
}
