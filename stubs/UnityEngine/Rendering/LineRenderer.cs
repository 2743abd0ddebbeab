// Stand-in for the Unity engine's LineRenderer and TrailRenderer (UnityEngine): points, widths
// (the width curve), colors (the gradient) kept; bounds from the points. Nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // What LineRenderer and TrailRenderer share: the width curve and the color gradient (copied on Instantiate).
    [Serializable]
    internal sealed class LineStyle
    {
        AnimationCurve curve = new AnimationCurve(new Keyframe(0f, 1f));
        Gradient gradient = new Gradient();
        internal float widthMultiplier = 1f;

        internal AnimationCurve WidthCurve { get { return new AnimationCurve(curve.keys); } set { curve = new AnimationCurve((value ?? new AnimationCurve(new Keyframe(0f, 1f))).keys); } }
        // startWidth/endWidth are the curve's ends times the multiplier, as in Unity.
        internal float StartWidth { get { return curve.Evaluate(0f) * widthMultiplier; } set { SetWidths(value, EndWidth); } }
        internal float EndWidth { get { return curve.Evaluate(1f) * widthMultiplier; } set { SetWidths(StartWidth, value); } }
        void SetWidths(float start, float end)
        {
            float m = widthMultiplier == 0f ? 1f : widthMultiplier;
            float s = start / m, e = end / m;
            curve = s == e ? new AnimationCurve(new Keyframe(0f, s)) : new AnimationCurve(new Keyframe(0f, s, 0f, e - s), new Keyframe(1f, e, e - s, 0f));
        }

        internal Gradient ColorGradient
        {
            get { var g = new Gradient(); g.SetKeys(gradient.colorKeys, gradient.alphaKeys); return g; }
            set { var g = new Gradient(); if (value != null) g.SetKeys(value.colorKeys, value.alphaKeys); gradient = g; }
        }
        internal Color StartColor { get { return gradient.Evaluate(0f); } set { SetColors(value, EndColor); } }
        internal Color EndColor { get { return gradient.Evaluate(1f); } set { SetColors(StartColor, value); } }
        void SetColors(Color start, Color end)
        {
            var g = new Gradient();
            g.SetKeys(new[] { new GradientColorKey(start, 0f), new GradientColorKey(end, 1f) }, new[] { new GradientAlphaKey(start.a, 0f), new GradientAlphaKey(end.a, 1f) });
            gradient = g;
        }

        internal Bounds BoundsOf(IEnumerable<Vector3> points, Vector3 fallback)
        {
            bool any = false;
            var b = new Bounds(fallback, Vector3.zero);
            foreach (Vector3 p in points)
            {
                if (!any) { b = new Bounds(p, Vector3.zero); any = true; } else b.Encapsulate(p);
            }
            if (any) b.size += Vector3.one * Math.Max(StartWidth, EndWidth);
            return b;
        }
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] LineStyle style = new LineStyle();
        [SerializeField] Vector3[] positionsValue = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        [SerializeField] bool useWorldSpaceValue = true;
        [SerializeField] bool loopValue;

        internal override string DefaultMaterialName { get { return "Default-Line"; } }

        public AnimationCurve widthCurve { get { return style.WidthCurve; } set { style.WidthCurve = value; } }
        public float widthMultiplier { get { return style.widthMultiplier; } set { style.widthMultiplier = value; } }
        public float startWidth { get { return style.StartWidth; } set { style.StartWidth = value; } }
        public float endWidth { get { return style.EndWidth; } set { style.EndWidth = value; } }
        public Gradient colorGradient { get { return style.ColorGradient; } set { style.ColorGradient = value; } }
        public Color startColor { get { return style.StartColor; } set { style.StartColor = value; } }
        public Color endColor { get { return style.EndColor; } set { style.EndColor = value; } }

        public int positionCount
        {
            get { return positionsValue.Length; }
            set { Vector3[] p = positionsValue; Array.Resize(ref p, Math.Max(0, value)); positionsValue = p; }
        }
        public bool useWorldSpace { get { return useWorldSpaceValue; } set { useWorldSpaceValue = value; } }
        public bool loop { get { return loopValue; } set { loopValue = value; } }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positionsValue.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            positionsValue[index] = position;
        }
        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= positionsValue.Length) { Debug.LogError("LineRenderer.GetPosition index out of bounds!"); return Vector3.zero; }
            return positionsValue[index];
        }
        // Sets the first positionCount points (the array may be longer or shorter), as Unity does.
        public void SetPositions(Vector3[] positions) { Array.Copy(positions, positionsValue, Math.Min(positions.Length, positionsValue.Length)); }
        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, positionsValue.Length);
            Array.Copy(positionsValue, positions, n);
            return n;
        }

        IEnumerable<Vector3> WorldPoints()
        {
            foreach (Vector3 p in positionsValue) yield return useWorldSpaceValue ? p : transform.TransformPoint(p);
        }
        public override Bounds bounds { get { return style.BoundsOf(WorldPoints(), transform.position); } }
    }

    public sealed class TrailRenderer : Renderer
    {
        [SerializeField] LineStyle style = new LineStyle();
        [SerializeField] float timeValue = 5f;
        [SerializeField] float minVertexDistanceValue = 0.1f;
        [SerializeField] bool autodestructValue;
        [SerializeField] bool emittingValue = true;

        internal override string DefaultMaterialName { get { return "Default-Line"; } }

        public AnimationCurve widthCurve { get { return style.WidthCurve; } set { style.WidthCurve = value; } }
        public float widthMultiplier { get { return style.widthMultiplier; } set { style.widthMultiplier = value; } }
        public float startWidth { get { return style.StartWidth; } set { style.StartWidth = value; } }
        public float endWidth { get { return style.EndWidth; } set { style.EndWidth = value; } }
        public Gradient colorGradient { get { return style.ColorGradient; } set { style.ColorGradient = value; } }
        public Color startColor { get { return style.StartColor; } set { style.StartColor = value; } }
        public Color endColor { get { return style.EndColor; } set { style.EndColor = value; } }

        public float time { get { return timeValue; } set { timeValue = value; } }
        public float minVertexDistance { get { return minVertexDistanceValue; } set { minVertexDistanceValue = value; } }
        public bool autodestruct { get { return autodestructValue; } set { autodestructValue = value; } }
        public bool emitting { get { return emittingValue; } set { emittingValue = value; } }
        // No trail is simulated, so the trail has no points and Clear has none to remove.
        public int positionCount { get { return 0; } }
        public void Clear() { }

        public override Bounds bounds { get { return style.BoundsOf(new Vector3[0], transform.position); } }
    }
}
