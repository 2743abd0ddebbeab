// Stand-in for the Unity engine's 3D colliders (UnityEngine): values kept, box shapes computed in world space for the
// queries (Physics.Raycast, bounds); nothing is simulated.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }

        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
    }

    public class Collider : Component
    {
        [SerializeField] bool enabledValue = true;
        [SerializeField] bool isTriggerValue;
        [SerializeField] PhysicMaterial sharedMaterialValue;

        public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
        public bool isTrigger { get { return isTriggerValue; } set { isTriggerValue = value; } }
        public Rigidbody attachedRigidbody { get { return gameObjectValue == null ? null : GetComponentInParent<Rigidbody>(); } }
        /// <summary>
        /// The bounds are computed even when the collider is disabled or its object is inactive.
        /// Unity returns an empty box in those cases.
        /// </summary>
        public Bounds bounds { get { return WorldBounds(); } }

        public PhysicMaterial sharedMaterial { get { return sharedMaterialValue; } set { sharedMaterialValue = value; } }

        internal bool InWorld { get { return !destroyed && enabledValue && gameObjectValue != null && gameObjectValue.IsLive; } }

        /// <summary>
        /// The base collider has no shape. Its bounds are a zero-size box at the transform
        /// position, and RayEnter reports no hit, so a collider type that overrides neither is
        /// never found by these queries. Unity gives every collider type real bounds and hits.
        /// </summary>
        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }
        // The distance along the ray (unit direction) at which it enters the shape, with the surface normal there.
        internal virtual bool RayEnter(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 sizeValue = Vector3.one;

        public Vector3 size { get { return sizeValue; } set { sizeValue = value; } }

        // The oriented box: world centre, rotation and half extents (scaled by lossyScale).
        void Box(out Vector3 c, out Quaternion rot, out Vector3 half)
        {
            // The box is centred on the transform position alone. Unlike Unity's BoxCollider,
            // there is no center offset to add.
            c = transform.position;
            rot = transform.rotation;
            Vector3 s = transform.lossyScale;
            half = new Vector3(Mathf.Abs(sizeValue.x * s.x), Mathf.Abs(sizeValue.y * s.y), Mathf.Abs(sizeValue.z * s.z)) * 0.5f;
        }

        internal override Bounds WorldBounds()
        {
            Box(out Vector3 c, out Quaternion rot, out Vector3 half);
            Vector3 ax = rot * new Vector3(half.x, 0f, 0f), ay = rot * new Vector3(0f, half.y, 0f), az = rot * new Vector3(0f, 0f, half.z);
            Vector3 ext = new Vector3(
                Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            return new Bounds(c, ext * 2f);
        }

        internal override bool RayEnter(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Box(out Vector3 c, out Quaternion rot, out Vector3 half);
            Quaternion inv = Quaternion.Inverse(rot);
            Vector3 lo = inv * (ray.origin - c), ld = inv * ray.direction;
            float[] o = { lo.x, lo.y, lo.z }, d = { ld.x, ld.y, ld.z }, hs = { half.x, half.y, half.z };
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i], h = hs[i];
                if (Mathf.Abs(di) < 1e-9f)
                {
                    if (oi < -h || oi > h) return false;
                    continue;
                }
                float t1 = (-h - oi) / di, t2 = (h - oi) / di;
                float near = Mathf.Min(t1, t2), far = Mathf.Max(t1, t2);
                if (near > tMin) { tMin = near; axis = i; sign = di > 0f ? -1f : 1f; }
                if (far < tMax) tMax = far;
                if (tMin > tMax) return false;
            }
            // A ray starting inside the box does not hit it (as the engine's).
            if (axis < 0 || tMin < 0f || tMin > maxDistance) return false;
            Vector3 n = axis == 0 ? new Vector3(sign, 0f, 0f) : axis == 1 ? new Vector3(0f, sign, 0f) : new Vector3(0f, 0f, sign);
            distance = tMin;
            normal = rot * n;
            return true;
        }
    }
}
