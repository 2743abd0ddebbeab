// Stand-in for the Unity engine's Shader (UnityEngine): found by name, property names mapped to
// stable ids. Nothing compiled or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        // Property ids stay the same for the whole process (scripts keep them in static fields), so
        // this map is not cleared by EngineLoop.Reset; it is a pure name <-> id numbering.
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly List<string> names = new List<string>();
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        static bool registered;

        Shader() { }

        // Every shader name is taken as present (the shaders are engine content); one Shader object per name.
        public static Shader Find(string name)
        {
            Register();
            if (name == null) return null;
            if (!found.TryGetValue(name, out Shader s)) { s = new Shader(); s.name = name; found[name] = s; }
            return s;
        }

        static void Register()
        {
            if (registered) return;
            registered = true;
            EngineLoop.RegisterSystem("Rendering.Shader", reset: () => found.Clear());
        }
    }

    // The values of a material or a property block, by property name. Shared by Material and
    // MaterialPropertyBlock; copied when a material is copied.
    internal sealed class MaterialProperties
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal MaterialProperties Copy()
        {
            var c = new MaterialProperties();
            foreach (var p in values) c.values[p.Key] = p.Value;
            return c;
        }

        internal void Set(string name, object value) { values[name] = value; }
        internal void Clear() { values.Clear(); }

        internal T Get<T>(string name, T fallback)
        {
            if (values.TryGetValue(name, out object v))
            {
                if (v is T t) return t;
                if (typeof(T) == typeof(float) && v is int i) return (T)(object)(float)i;
                if (typeof(T) == typeof(int) && v is float f) return (T)(object)(int)f;
                if (typeof(T) == typeof(Color) && v is Vector4 vec) return (T)(object)(Color)vec;
                if (typeof(T) == typeof(Vector4) && v is Color col) return (T)(object)(Vector4)col;
            }
            return fallback;
        }
    }
}
