// Stand-in for the Unity engine's SortingLayer (UnityEngine): a registry of layer names, "Default"
// being id 0 and value 0; a name gets the next id and value on first use.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct SortingLayer
    {
        static readonly List<string> names = new List<string> { "Default" };
        static bool registered;

        int idValue;

        public int id { get { return idValue; } }
        public string name { get { return IDToName(idValue); } }
        public int value { get { return GetLayerValueFromID(idValue); } }

        public static SortingLayer[] layers { get { Register(); return Enumerable.Range(0, names.Count).Select(i => new SortingLayer { idValue = i }).ToArray(); } }

        public static int NameToID(string name)
        {
            Register();
            if (string.IsNullOrEmpty(name)) return 0;
            int i = names.IndexOf(name);
            if (i < 0) { names.Add(name); i = names.Count - 1; }
            return i;
        }
        public static string IDToName(int id) { Register(); return id >= 0 && id < names.Count ? names[id] : "<unknown layer>"; }
        public static bool IsValid(int id) { Register(); return id >= 0 && id < names.Count; }
        public static int GetLayerValueFromID(int id) { return IsValid(id) ? id : 0; }
        public static int GetLayerValueFromName(string name) { return GetLayerValueFromID(NameToID(name)); }

        static void Register()
        {
            if (registered) return;
            registered = true;
            EngineLoop.RegisterSystem("Rendering.SortingLayer", reset: () => { names.Clear(); names.Add("Default"); });
        }
    }
}
