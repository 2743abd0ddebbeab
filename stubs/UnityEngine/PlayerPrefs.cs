// Stand-in for the Unity engine's PlayerPrefs: values kept in memory and written to a file in
// Application.persistentDataPath on Save() or when the application quits.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        /// <summary>
        /// Unity keeps these in the registry on Windows and in a plist on macOS; this stub writes a
        /// JSON file instead.
        /// </summary>
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue("i:" + key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue("f:" + key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue("s:" + key, out string v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Set("i:", key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set("f:", key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set("s:", key, value); }
        public static void DeleteKey(string key) { Values.Remove("i:" + key); Values.Remove("f:" + key); Values.Remove("s:" + key); }

        static void Set(string kind, string key, string value)
        {
            DeleteKey(key);
            Values[kind + key] = value;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        // Forgets what is in memory, so the next read comes from the saved file (a fresh launch).
        internal static void Reload() { values = null; }
    }
}
