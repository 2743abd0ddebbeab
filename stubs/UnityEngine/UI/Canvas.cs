// Stand-in for the Unity engine's Canvas (UnityEngine): its scale factor and sorting layer kept; nothing is drawn.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        float m_ScaleFactor = 1f;
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.0001f, value); } }
        public int sortingLayerID { get; set; }
    }
}
