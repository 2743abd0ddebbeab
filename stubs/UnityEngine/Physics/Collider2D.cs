// Stand-in for the Unity engine's 2D colliders (UnityEngine): values kept, shapes computed in world space for the
// queries (Physics2D, OverlapPoint, bounds); nothing is simulated.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        [SerializeField] bool isTriggerValue;
        [SerializeField] Vector2 offsetValue;

        public bool isTrigger { get { return isTriggerValue; } set { isTriggerValue = value; } }
        public Vector2 offset { get { return offsetValue; } set { offsetValue = value; } }
        public Rigidbody2D attachedRigidbody { get { return gameObjectValue == null ? null : GetComponentInParent<Rigidbody2D>(); } }
        public Bounds bounds { get { return WorldShape().Bounds(transform.position.z); } }

        internal abstract Shape2D WorldShape();

        // In the physics world: enabled, on an active object, and its body (if any) simulated.
        internal bool InWorld
        {
            get
            {
                if (destroyed || !enabledValue || gameObjectValue == null || !gameObjectValue.IsLive) return false;
                Rigidbody2D rb = attachedRigidbody;
                return rb == null || rb.simulated;
            }
        }

        internal Vector2 WorldPoint(Vector2 local) { return transform.TransformPoint(new Vector3(local.x, local.y, 0f)); }

        internal float ScaleForRadius
        {
            get { Vector3 s = transform.lossyScale; return Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); }
        }

        public bool OverlapPoint(Vector2 point) { return WorldShape().Contains(point); }

        // Touching is judged from the shapes (no contacts are simulated): the two outlines meet or overlap.
        public bool IsTouching(Collider2D collider)
        {
            if (collider == null || !InWorld || !collider.InWorld) return false;
            return WorldShape().Overlaps(collider.WorldShape());
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 sizeValue = Vector2.one;

        public Vector2 size { get { return sizeValue; } set { sizeValue = value; } }

        internal override Shape2D WorldShape()
        {
            Vector2 h = sizeValue * 0.5f, o = offset;
            var shape = new Shape2D();
            shape.paths.Add(new[]
            {
                WorldPoint(o + new Vector2(-h.x, -h.y)), WorldPoint(o + new Vector2(h.x, -h.y)),
                WorldPoint(o + new Vector2(h.x, h.y)), WorldPoint(o + new Vector2(-h.x, h.y)),
            });
            return shape;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] float radiusValue = 0.5f;

        public float radius { get { return radiusValue; } set { radiusValue = value; } }

        internal override Shape2D WorldShape() { return Shape2D.Circle(WorldPoint(offset), radiusValue * ScaleForRadius); }
    }

    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] List<Vector2[]> pathsValue = new List<Vector2[]>
        {
            new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) },
        };

        public Vector2[] points
        {
            get { return pathsValue.Count > 0 ? (Vector2[])pathsValue[0].Clone() : new Vector2[0]; }
            set { if (pathsValue.Count == 0) pathsValue.Add(null); pathsValue[0] = (Vector2[])value.Clone(); }
        }

        internal override Shape2D WorldShape()
        {
            var shape = new Shape2D();
            foreach (Vector2[] path in pathsValue)
                if (path != null && path.Length > 0) shape.paths.Add(path.Select(p => WorldPoint(p + offset)).ToArray());
            return shape;
        }
    }
}
