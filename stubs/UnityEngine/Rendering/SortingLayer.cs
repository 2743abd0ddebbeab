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

        public static SortingLayer[] layers { get { Register(); return Enumerable.Range(0, names.Count).Select(i => new SortingLayer { idValue = i }).ToArray(); } }

        static void Register()
        {
            if (registered) return;
            registered = true;
            EngineLoop.RegisterSystem("Rendering.SortingLayer", reset: () => { names.Clear(); names.Add("Default"); });
        }
    }
}
