// Stand-in for the Unity engine's Material and MaterialPropertyBlock (UnityEngine): real property
// dictionaries (colors, floats, vectors, textures, texture offsets/scales). Nothing drawn.

namespace UnityEngine
{
    public class Material : Object
    {
        MaterialProperties props = new MaterialProperties();
        object owner;   // Instantiate copies a material member by member: the copy takes its own dictionaries on first use
        Shader shaderValue;
        int renderQueueValue = -1;

        Material() : this(Shader.Find("Standard")) { }
        public Material(Shader shader) { shaderValue = shader; owner = this; if (shader != null) name = shader.name; }
        public Material(Material source)
        {
            owner = this;
            if (source == null) return;
            name = source.name;
            shaderValue = source.shaderValue;
            props = source.Props.Copy();
            renderQueueValue = source.renderQueueValue;
        }

        MaterialProperties Props
        {
            get
            {
                if (!ReferenceEquals(owner, this)) { props = props.Copy(); owner = this; }
                return props;
            }
        }

        public Shader shader { get { return shaderValue; } set { shaderValue = value; } }
        public int renderQueue { get { return renderQueueValue >= 0 ? renderQueueValue : shaderValue != null ? shaderValue.renderQueue : 2000; } set { renderQueueValue = value; } }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        // A property exists once it has a value on the material (the shader's own list is engine content).
        public bool HasProperty(string name) { MaterialProperties p = Props; return p.Has(name) || p.Has(name + "_ST"); }
        public bool HasProperty(int nameID) { return HasProperty(Shader.IDToName(nameID)); }

        public void SetColor(string name, Color value) { Props.Set(name, value); }
        public void SetColor(int nameID, Color value) { SetColor(Shader.IDToName(nameID), value); }
        public Color GetColor(string name) { return Props.Get(name, name == "_Color" ? Color.white : Color.clear); }
        public Color GetColor(int nameID) { return GetColor(Shader.IDToName(nameID)); }
        public void SetFloat(string name, float value) { Props.Set(name, value); }
        public void SetFloat(int nameID, float value) { SetFloat(Shader.IDToName(nameID), value); }
        public float GetFloat(string name) { return Props.Get(name, 0f); }
        public float GetFloat(int nameID) { return GetFloat(Shader.IDToName(nameID)); }
        public void SetInt(string name, int value) { Props.Set(name, (float)value); }
        public void SetInt(int nameID, int value) { SetInt(Shader.IDToName(nameID), value); }
        public int GetInt(string name) { return (int)Props.Get(name, 0f); }
        public int GetInt(int nameID) { return GetInt(Shader.IDToName(nameID)); }
        public void SetVector(string name, Vector4 value) { Props.Set(name, value); }
        public void SetVector(int nameID, Vector4 value) { SetVector(Shader.IDToName(nameID), value); }
        public Vector4 GetVector(string name) { return Props.Get(name, Vector4.zero); }
        public Vector4 GetVector(int nameID) { return GetVector(Shader.IDToName(nameID)); }
        public void SetTexture(string name, Texture value) { Props.Set(name, value); }
        public void SetTexture(int nameID, Texture value) { SetTexture(Shader.IDToName(nameID), value); }
        public Texture GetTexture(string name) { return Props.Get<Texture>(name, null); }
        public Texture GetTexture(int nameID) { return GetTexture(Shader.IDToName(nameID)); }

        // Texture offset and scale live in the "<name>_ST" vector (scale xy, offset zw), as in the shaders.
        public void SetTextureOffset(string name, Vector2 value) { Vector4 st = ST(name); Props.Set(name + "_ST", new Vector4(st.x, st.y, value.x, value.y)); }
        public void SetTextureOffset(int nameID, Vector2 value) { SetTextureOffset(Shader.IDToName(nameID), value); }
        public Vector2 GetTextureOffset(string name) { Vector4 st = ST(name); return new Vector2(st.z, st.w); }
        public Vector2 GetTextureOffset(int nameID) { return GetTextureOffset(Shader.IDToName(nameID)); }
        public void SetTextureScale(string name, Vector2 value) { Vector4 st = ST(name); Props.Set(name + "_ST", new Vector4(value.x, value.y, st.z, st.w)); }
        public void SetTextureScale(int nameID, Vector2 value) { SetTextureScale(Shader.IDToName(nameID), value); }
        public Vector2 GetTextureScale(string name) { Vector4 st = ST(name); return new Vector2(st.x, st.y); }
        public Vector2 GetTextureScale(int nameID) { return GetTextureScale(Shader.IDToName(nameID)); }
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

        public bool isEmpty { get { return props.values.Count == 0; } }
        public void Clear() { props.Clear(); }

        public void SetColor(string name, Color value) { props.Set(name, value); }
        public void SetColor(int nameID, Color value) { SetColor(Shader.IDToName(nameID), value); }
        public Color GetColor(string name) { return props.Get(name, Color.clear); }
        public Color GetColor(int nameID) { return GetColor(Shader.IDToName(nameID)); }
        public void SetFloat(string name, float value) { props.Set(name, value); }
        public void SetFloat(int nameID, float value) { SetFloat(Shader.IDToName(nameID), value); }
        public float GetFloat(string name) { return props.Get(name, 0f); }
        public float GetFloat(int nameID) { return GetFloat(Shader.IDToName(nameID)); }
        public void SetInt(string name, int value) { props.Set(name, (float)value); }
        public void SetInt(int nameID, int value) { SetInt(Shader.IDToName(nameID), value); }
        public int GetInt(string name) { return (int)props.Get(name, 0f); }
        public int GetInt(int nameID) { return GetInt(Shader.IDToName(nameID)); }
        public void SetVector(string name, Vector4 value) { props.Set(name, value); }
        public void SetVector(int nameID, Vector4 value) { SetVector(Shader.IDToName(nameID), value); }
        public Vector4 GetVector(string name) { return props.Get(name, Vector4.zero); }
        public Vector4 GetVector(int nameID) { return GetVector(Shader.IDToName(nameID)); }
        public void SetTexture(string name, Texture value) { props.Set(name, value); }
        public void SetTexture(int nameID, Texture value) { SetTexture(Shader.IDToName(nameID), value); }
        public Texture GetTexture(string name) { return props.Get<Texture>(name, null); }
        public Texture GetTexture(int nameID) { return GetTexture(Shader.IDToName(nameID)); }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            props.Clear();
            foreach (var p in other.props.values) props.values[p.Key] = p.Value;
        }
    }
}
