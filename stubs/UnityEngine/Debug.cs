// Stand-in for the Unity engine's Debug: the log goes to standard output; drawing is ignored.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }

        /// <summary>Stand-in only: where the log goes (standard output unless a host or test sets it).</summary>
        public static Action<string> Output = line => Console.WriteLine(line);

        static void Write(string kind, object message) { Output?.Invoke(kind + (message ?? "Null")); }
    }
}
