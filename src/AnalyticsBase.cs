using UnityEngine;
using System.Collections.Generic;

using UnityEngine.Analytics;


public static class AnalyticsBase
{
    private static string analyticsPrefix = "AN_";

    public static void AnalyticsEvent(string eventName, Dictionary<string, object> eventData)
    {
        if (eventData == null)
        {
            UnityEngine.Analytics.Analytics.CustomEvent(eventName);
        }
        else
        {
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
        }
    }

    public static void SimpleEvent(string eventName)
    {
        AnalyticsEvent(eventName, null);
    }

    public static void SimpleEvent(string eventName, string key, string value)
    {
        Dictionary<string, object> d = new Dictionary<string, object>();
        d.Add(key, value);
        AnalyticsEvent(eventName, d);
#if UNITY_EDITOR
        Debug.Log("Setting AnalyticsEvent ==> EventName: " + eventName + " / key: " + key + " / value: "+ value);
#endif
    }

    public static void SimpleEvent(string eventName, string key, int value)
    {
        Dictionary<string, object> d = new Dictionary<string, object>();
        d.Add(key, value);
        AnalyticsEvent(eventName, d);
    }

    public static void SimpleEvent(string eventName, string key, bool value)
    {
        Dictionary<string, object> d = new Dictionary<string, object>();
        d.Add(key, value);
        AnalyticsEvent(eventName, d);
    }

    public static void PressedButtonEvent(string eventName, string value)
    {
        Dictionary<string, object> d = new Dictionary<string, object>();
        d.Add("pressedButton", value);
        AnalyticsEvent(eventName, d);
    }

    public static void OneShotPressedButtonEvent(string eventName, string value)
    {
        Dictionary<string, object> d = new Dictionary<string, object>();
        d.Add("pressedButton", value);
        OneShotEvent(eventName, d);
    }

    public static bool OneShotEvent(string eventName, Dictionary<string, object> eventData)
    {
        bool alreadyTriggered = (PlayerPrefs.GetInt(analyticsPrefix + eventName) > 0);

        if (!alreadyTriggered)
        {
            AnalyticsEvent(eventName, eventData);
            PlayerPrefs.SetInt(analyticsPrefix + eventName, 1);
        }

        return (!alreadyTriggered);
    }

    public static int UnixTimeStampNow()
    {
        System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        return (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
    }
}
