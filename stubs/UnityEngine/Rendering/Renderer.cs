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
        [SerializeField] int sortingOrderValue;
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
        public Material[] sharedMaterials { get { return (Material[])Shared.Clone(); } set { materialsValue = value == null ? new Material[0] : (Material[])value.Clone(); } }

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
        public Material[] materials
        {
            get
            {
                Material[] s = Shared;
                for (int i = 0; i < s.Length; i++)
                    if (s[i] != null && !instances.Contains(s[i])) { s[i] = s[i].InstanceCopy(); instances.Add(s[i]); }
                return (Material[])s.Clone();
            }
            set { sharedMaterials = value; }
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
        public bool HasPropertyBlock() { return block != null && !block.isEmpty; }

        public int sortingLayerID { get { return sortingLayerIDValue; } set { sortingLayerIDValue = value; } }
        public string sortingLayerName { get { return SortingLayer.IDToName(sortingLayerIDValue); } set { sortingLayerIDValue = SortingLayer.NameToID(value); } }
        public int sortingOrder { get { return sortingOrderValue; } set { sortingOrderValue = value; } }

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

        // Visible when enabled on an active object and its bounds fall inside some camera's view.
        public bool isVisible
        {
            get
            {
                if (!enabledValue || gameObject == null || !gameObject.activeInHierarchy) return false;
                Bounds b = bounds;
                foreach (Camera cam in Camera.allCameras)
                {
                    if ((cam.cullingMask & (1 << gameObject.layer)) == 0) continue;
                    Vector3 vmin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), vmax = -vmin;
                    for (int i = 0; i < 8; i++)
                    {
                        Vector3 p = new Vector3((i & 1) != 0 ? b.max.x : b.min.x, (i & 2) != 0 ? b.max.y : b.min.y, (i & 4) != 0 ? b.max.z : b.min.z);
                        Vector3 v = cam.WorldToViewportPoint(p);
                        vmin = Vector3.Min(vmin, v); vmax = Vector3.Max(vmax, v);
                    }
                    if (vmax.z < cam.nearClipPlane || vmin.z > cam.farClipPlane) continue;
                    if (!cam.orthographic && vmin.z <= 0f) return true;   // straddles the camera plane
                    if (vmax.x >= 0f && vmin.x <= 1f && vmax.y >= 0f && vmin.y <= 1f) return true;
                }
                return false;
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
        public bool flipX { get { return flipXValue; } set { flipXValue = value; } }
        public bool flipY { get { return flipYValue; } set { flipYValue = value; } }
        public SpriteDrawMode drawMode { get { return drawModeValue; } set { drawModeValue = value; } }
        // In Simple mode the size is the sprite's; Sliced/Tiled draw at the size set.
        public Vector2 size
        {
            get { return drawModeValue == SpriteDrawMode.Simple && spriteValue != null ? (Vector2)spriteValue.bounds.size : sizeValue; }
            set { sizeValue = value; }
        }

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
