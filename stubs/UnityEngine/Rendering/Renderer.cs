// Stand-in for the Unity engine's Renderer, SpriteRenderer and MeshRenderer (UnityEngine): enabled
// flag, materials (instanced on first .material access, as Unity does), property blocks, sorting layer,
// bounds computed from the transform. Nothing drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool enabledValue = true;
        [SerializeField] Material[] materialsValue;
        [SerializeField] int sortingLayerIDValue;
        readonly HashSet<Material> instances = new HashSet<Material>();   // copies this renderer made for .material
        MaterialPropertyBlock block;

        public bool enabled { get { return enabledValue; } set { enabledValue = value; } }

        // The built-in material a renderer of this kind starts with.
        internal virtual string DefaultMaterialName { get { return "Default-Material"; } }

        Material[] Shared
        {
            get
            {
                if (materialsValue == null)
                {
                    var m = new Material(Shader.Find("Standard"));
                    m.name = DefaultMaterialName;
                    materialsValue = new[] { m };
                }
                return materialsValue;
            }
        }

        public Material sharedMaterial
        {
            get { Material[] s = Shared; return s.Length > 0 ? s[0] : null; }
            set { Material[] s = (Material[])Shared.Clone(); if (s.Length == 0) s = new Material[1]; s[0] = value; materialsValue = s; }
        }

        public Material material
        {
            get
            {
                Material[] s = Shared;
                if (s.Length == 0 || s[0] == null) return null;
                if (!instances.Contains(s[0])) { s[0] = s[0].InstanceCopy(); instances.Add(s[0]); }
                return s[0];
            }
            set { sharedMaterial = value; }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (block == null) properties.Clear(); else properties.CopyFrom(block);
        }
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null) { block = null; return; }
            block = new MaterialPropertyBlock();
            block.CopyFrom(properties);
        }

        public int sortingLayerID { get { return sortingLayerIDValue; } set { sortingLayerIDValue = value; } }

        // The local shape a renderer covers before its transform applies (a unit cube by default, as a mesh).
        internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.one); } }

        public virtual Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Transform t = transform;
                Vector3 min = local.min, max = local.max;
                var world = new Bounds(t.TransformPoint(min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    world.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
                return world;
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite spriteValue;
        [SerializeField] Color colorValue = Color.white;

        internal override string DefaultMaterialName { get { return "Sprites-Default"; } }

        public Sprite sprite { get { return spriteValue; } set { spriteValue = value; } }
        public Color color { get { return colorValue; } set { colorValue = value; } }

        internal override Bounds LocalBounds
        {
            get { return spriteValue == null ? new Bounds(Vector3.zero, Vector3.zero) : spriteValue.bounds; }
        }
    }

    /// <summary>
    /// Any mesh is ignored here: the bounds are always the transformed unit cube, whereas Unity
    /// takes a mesh renderer's bounds from the mesh it draws.
    /// </summary>
    public class MeshRenderer : Renderer
    {
    }
}
