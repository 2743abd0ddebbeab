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

        internal AnimationCurve WidthCurve { get { return new AnimationCurve(curve.keys); } set { curve = new AnimationCurve((value ?? new AnimationCurve(new Keyframe(0f, 1f))).keys); } }

        internal Gradient ColorGradient
        {
            get { var g = new Gradient(); g.SetKeys(gradient.colorKeys, gradient.alphaKeys); return g; }
            set { var g = new Gradient(); if (value != null) g.SetKeys(value.colorKeys, value.alphaKeys); gradient = g; }
        }

        internal Bounds BoundsOf(IEnumerable<Vector3> points, Vector3 fallback)
        {
            bool any = false;
            var b = new Bounds(fallback, Vector3.zero);
            foreach (Vector3 p in points)
            {
                if (!any) { b = new Bounds(p, Vector3.zero); any = true; } else b.Encapsulate(p);
            }
            if (any) b.size += Vector3.one * Math.Max(curve.Evaluate(0f), curve.Evaluate(1f));   // the widths at both ends
            return b;
        }
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] LineStyle style = new LineStyle();
        [SerializeField] Vector3[] positionsValue = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        internal override string DefaultMaterialName { get { return "Default-Line"; } }

        public AnimationCurve widthCurve { get { return style.WidthCurve; } set { style.WidthCurve = value; } }
        public Gradient colorGradient { get { return style.ColorGradient; } set { style.ColorGradient = value; } }

        public int positionCount
        {
            get { return positionsValue.Length; }
            set { Vector3[] p = positionsValue; Array.Resize(ref p, Math.Max(0, value)); positionsValue = p; }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positionsValue.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            positionsValue[index] = position;
        }
        // Sets the first positionCount points (the array may be longer or shorter), as Unity does.
        public void SetPositions(Vector3[] positions) { Array.Copy(positions, positionsValue, Math.Min(positions.Length, positionsValue.Length)); }

        // The points are in world space.
        public override Bounds bounds { get { return style.BoundsOf(positionsValue, transform.position); } }
    }

    public sealed class TrailRenderer : Renderer
    {
        [SerializeField] LineStyle style = new LineStyle();
        [SerializeField] float timeValue = 5f;

        internal override string DefaultMaterialName { get { return "Default-Line"; } }

        public Gradient colorGradient { get { return style.ColorGradient; } set { style.ColorGradient = value; } }

        public float time { get { return timeValue; } set { timeValue = value; } }
        public void Clear() { }

        public override Bounds bounds { get { return style.BoundsOf(new Vector3[0], transform.position); } }
    }
}
