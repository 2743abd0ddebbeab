// Stand-in for Firebase Analytics (Firebase.Analytics): events are logged through Debug.Log and recorded
// in a stand-in-only list (cleared by EngineLoop.Reset); nothing is sent anywhere.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string EventLevelUp = "level_up";
        public const string ParameterLevel = "level";

        // Stand-in only: one logged event, its parameters by name (integers as long).
        public sealed class LoggedEvent
        {
            internal LoggedEvent(string name, Dictionary<string, object> parameters) { Name = name; Parameters = parameters; }
            public string Name { get; }
            public Dictionary<string, object> Parameters { get; }
        }

        // Stand-in only: the events logged since the last EngineLoop.Reset, in order.
        public static readonly List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();

        public static void LogEvent(string name) { Log(name, new Dictionary<string, object>()); }

        public static void LogEvent(string name, string parameterName, int parameterValue)
        {
            Log(name, new Dictionary<string, object> { [parameterName] = (long)parameterValue });
        }

        static void Log(string name, Dictionary<string, object> parameters)
        {
            FirebaseLoop.Ensure();
            LoggedEvents.Add(new LoggedEvent(name, parameters));
            Debug.Log("FirebaseAnalytics.LogEvent: " + name + (parameters.Count == 0 ? "" :
                " (" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + ")"));
        }

        internal static void ResetAll() { LoggedEvents.Clear(); }
    }
}
