// Stand-in for the Unity engine's Renderer, SpriteRenderer and MeshRenderer (UnityEngine): enabled
// flag, materials (instanced on first .material access, as Unity does), property blocks, sorting,
// bounds and visibility computed from the transform and the cameras. Nothing drawn.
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

    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite spriteValue;
        [SerializeField] Color colorValue = Color.white;
        [SerializeField] bool flipXValue, flipYValue;
        [SerializeField] SpriteDrawMode drawModeValue;
        [SerializeField] Vector2 sizeValue;

        internal override string DefaultMaterialName { get { return "Sprites-Default"; } }

        public Sprite sprite { get { return spriteValue; } set { spriteValue = value; if (value != null && drawModeValue == SpriteDrawMode.Simple) sizeValue = value.bounds.size; } }
        public Color color { get { return colorValue; } set { colorValue = value; } }

        internal override Bounds LocalBounds
        {
            get
            {
                if (spriteValue == null) return new Bounds(Vector3.zero, Vector3.zero);
                Bounds b = spriteValue.bounds;
                if (drawModeValue != SpriteDrawMode.Simple)
                {
                    // sliced/tiled: the rect of the set size around the same pivot
                    Vector2 s = sizeValue;
                    Vector3 sb = b.size;
                    Vector3 pivotFrac = new Vector3(sb.x == 0 ? 0.5f : (-b.min.x) / sb.x, sb.y == 0 ? 0.5f : (-b.min.y) / sb.y, 0f);
                    b = new Bounds(new Vector3((0.5f - pivotFrac.x) * s.x, (0.5f - pivotFrac.y) * s.y, 0f), new Vector3(s.x, s.y, 0f));
                }
                Vector3 c = b.center;
                if (flipXValue) c.x = -c.x;
                if (flipYValue) c.y = -c.y;
                return new Bounds(c, b.size);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
