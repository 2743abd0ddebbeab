// Stand-in for the Unity engine's Resources: what the host registered for a path (prefabs; a
// component type asked of a prefab gives its root's component), else a data asset from the game's
// Resources folder (JSON whose "m_Script" names its ScriptableObject class; the objects it holds
// inline with their own "m_Script" are its sub-assets), else a blank placeholder of the asked type
// named after the path (missing art, sounds).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            if (EngineLoop.resources.TryGetValue(path, out Object registered))
                return type.IsInstanceOfType(registered) ? registered : (registered as GameObject)?.GetComponent(type);
            string key = type.FullName + ":" + path;
            if (loaded.TryGetValue(key, out Object cached) && cached) return cached;
            // When nothing is found this stub still returns something for most types (a new
            // GameObject for Object or GameObject, a fresh instance named after the path
            // otherwise), unlike Unity, which returns null for a missing resource; only abstract
            // and component types get null here.
            Object result = LoadAsset(path, type) ?? Placeholder(path, type);
            if (result != null) loaded[key] = result;
            return result;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string prefix = path.TrimEnd('/') + "/";
            var found = EngineLoop.resources.Where(p => (path == "" || p.Key.StartsWith(prefix)) && p.Value is T).Select(p => (T)p.Value).ToList();
            string dir = Path.Combine(Folder, path);
            if (Directory.Exists(dir))
                foreach (string file in Directory.GetFiles(dir, "*.json").OrderBy(f => f))
                {
                    string assetPath = Path.Combine(path, Path.GetFileNameWithoutExtension(file)).Replace('\\', '/');
                    if (LoadAsset(assetPath, typeof(T)) is T asset) found.Add(asset);
                }
            return found.ToArray();
        }

        static Object LoadAsset(string path, Type type)
        {
            string file = Path.Combine(Folder, path + ".json");
            if (!File.Exists(file)) return null;
            string json = File.ReadAllText(file);
            string className = null;
            using (JsonDocument doc = JsonDocument.Parse(json))
                if (doc.RootElement.TryGetProperty("m_Script", out JsonElement script)) className = script.GetString();
            Type assetType = className == null ? type : FindType(className);
            if (assetType == null || !type.IsAssignableFrom(assetType)) return null;
            var asset = ScriptableObject.CreateInstance(assetType, false);
            JsonUtility.readingAsset = true;
            try { JsonUtility.FromJsonOverwrite(json, asset); }
            finally { JsonUtility.readingAsset = false; }
            asset.name = Path.GetFileName(path);
            ScriptableObject.Enable(asset);
            return asset;
        }

        internal static Type FindType(string name)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = asm.GetType(name);
                if (t != null) return t;
            }
            return null;
        }

        static Object Placeholder(string path, Type type)
        {
            string n = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(Object) || type == typeof(GameObject)) return GameObject.NewAsset(n);
            if (type.IsAbstract || typeof(Component).IsAssignableFrom(type)) return null;
            Object o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
            o.name = n;
            return o;
        }

        internal static void ClearCache() { loaded.Clear(); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) { return CreateInstance(type, true); }

        internal static ScriptableObject CreateInstance(Type type, bool enable)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            InitSerializedFields(so);
            if (enable) Enable(so);
            return so;
        }

        internal static void Enable(ScriptableObject so)
        {
            foreach (string message in new[] { "Awake", "OnEnable" })
            {
                var m = so.GetType().GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                m?.Invoke(so, null);
            }
        }
    }
}
