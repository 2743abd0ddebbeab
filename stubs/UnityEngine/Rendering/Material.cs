// Stand-in for the Unity engine's Material and MaterialPropertyBlock (UnityEngine): real property
// dictionaries (colors, floats, vectors, textures, texture offsets/scales). Nothing drawn.

namespace UnityEngine
{
    public class Material : Object
    {
        MaterialProperties props = new MaterialProperties();
        object owner;   // Instantiate copies a material member by member: the copy takes its own dictionaries on first use

        Material() : this(Shader.Find("Standard")) { }
        public Material(Shader shader) { owner = this; if (shader != null) name = shader.name; }
        public Material(Material source)
        {
            owner = this;
            if (source == null) return;
            name = source.name;
            props = source.Props.Copy();
        }

        MaterialProperties Props
        {
            get
            {
                if (!ReferenceEquals(owner, this)) { props = props.Copy(); owner = this; }
                return props;
            }
        }

        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        // Texture offset and scale live in the "<name>_ST" vector (scale xy, offset zw), as in the shaders.
        public void SetTextureOffset(string name, Vector2 value) { Vector4 st = ST(name); Props.Set(name + "_ST", new Vector4(st.x, st.y, value.x, value.y)); }
        public Vector2 GetTextureOffset(string name) { Vector4 st = ST(name); return new Vector2(st.z, st.w); }
        public Vector2 GetTextureScale(string name) { Vector4 st = ST(name); return new Vector2(st.x, st.y); }
        Vector4 ST(string name) { return Props.Get(name + "_ST", new Vector4(1f, 1f, 0f, 0f)); }

        internal Material InstanceCopy()
        {
            var m = new Material(this);
            m.name = name + " (Instance)";
            return m;
        }
    }

    public sealed class MaterialPropertyBlock
    {
        readonly MaterialProperties props = new MaterialProperties();

        public void Clear() { props.Clear(); }

        public void SetColor(string name, Color value) { props.Set(name, value); }
        public void SetVector(string name, Vector4 value) { props.Set(name, value); }
        public Vector4 GetVector(string name) { return props.Get(name, Vector4.zero); }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            props.Clear();
            foreach (var p in other.props.values) props.values[p.Key] = p.Value;
        }
    }
}
