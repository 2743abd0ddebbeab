// Stand-in for the Unity engine's Sprite (UnityEngine): a texture region with pivot and pixels per
// unit; bounds computed from them. Nothing drawn.
namespace UnityEngine
{
    public enum SpriteMeshType { FullRect, Tight }

    public sealed class Sprite : Object
    {
        [SerializeField] Texture2D textureValue;
        [SerializeField] Rect rectValue;
        [SerializeField] Vector2 pivotValue;            // in pixels, from the rect's bottom-left corner
        [SerializeField] float pixelsPerUnitValue = 100f;
        [SerializeField] Vector4 borderValue;

        Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero); }
        // pivot is normalized (0..1 of the rect), as in Unity's Sprite.Create.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            // The extrude and meshType arguments are dropped here; Unity uses them to build the
            // sprite's mesh.
            var s = new Sprite();
            s.textureValue = texture;
            s.rectValue = rect;
            s.pivotValue = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.pixelsPerUnitValue = pixelsPerUnit;
            s.borderValue = border;
            s.name = texture != null ? texture.name : "";
            return s;
        }

        public Texture2D texture { get { return textureValue; } }
        public Rect rect { get { return rectValue; } }
        public Vector2 pivot { get { return pivotValue; } }
        public float pixelsPerUnit { get { return pixelsPerUnitValue; } }

        public Bounds bounds
        {
            get
            {
                float ppu = pixelsPerUnitValue == 0f ? 1f : pixelsPerUnitValue;
                var size = new Vector3(rectValue.width / ppu, rectValue.height / ppu, 0f);
                var center = new Vector3((rectValue.width * 0.5f - pivotValue.x) / ppu, (rectValue.height * 0.5f - pivotValue.y) / ppu, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
