// Stand-in for Unity Analytics (UnityEngine.Analytics): custom events logged through Debug.Log and recorded
// (stand-in only: Analytics.SentEvents); nothing is sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        static Analytics() { EngineLoop.RegisterSystem("UnityAnalytics", reset: () => SentEvents.Clear()); }

        /// <summary>Stand-in only: the events sent, in order (name, a copy of the data or null).</summary>
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> SentEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName) { return CustomEvent(customEventName, (IDictionary<string, object>)null); }
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Dictionary<string, object> copy = eventData != null ? new Dictionary<string, object>(eventData) : null;
            SentEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, copy));
            string data = copy == null ? "" : " {" + string.Join(", ", copy.Select(p => p.Key + ": " + p.Value)) + "}";
            Debug.Log("Analytics.CustomEvent: " + customEventName + data);
            return AnalyticsResult.Ok;
        }
    }
}
