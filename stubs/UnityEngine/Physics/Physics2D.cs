// Stand-in for the Unity engine's Physics2D (UnityEngine): settings and the layer collision matrix kept, queries
// answered from the colliders' shapes; nothing is simulated. Stand-in only: Send* raise the trigger, collision and
// joint-break messages as the engine would.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Physics2D answers queries by walking every live, active object whose layer is in the mask
    /// and whose z lies within the depth range, asking each in-world Collider2D's world shape for a
    /// cast or a circle overlap, and ordering cast hits by distance. The layer matrix set here is
    /// only stored and read back, so, unlike Unity, where ignored layers never touch, it filters
    /// nothing: the Send methods deliver messages even between ignored layers. An EngineLoop reset
    /// restores the default settings and clears the matrix.
    /// </summary>
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static readonly bool[,] ignoredLayers = new bool[32, 32];

        public static Vector2 gravity { get; set; }
        public static int velocityIterations { get; set; }
        public static int positionIterations { get; set; }
        public static float velocityThreshold { get; set; }
        public static float maxTranslationSpeed { get; set; }

        static Physics2D()
        {
            ResetAll();
            EngineLoop.RegisterSystem("physics2d", reset: ResetAll);
        }

        static void ResetAll()
        {
            gravity = new Vector2(0f, -9.81f);
            velocityIterations = 8;
            positionIterations = 3;
            velocityThreshold = 1f;
            maxTranslationSpeed = 100f;
            Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
        }

        // ---- collision matrix ----
        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) throw new ArgumentException("layer numbers must be between 0 and 31");
            ignoredLayers[layer1, layer2] = ignoredLayers[layer2, layer1] = ignore;
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) throw new ArgumentException("layer numbers must be between 0 and 31");
            return ignoredLayers[layer1, layer2];
        }

        // ---- queries (triggers included and colliders holding the start hit at distance 0, as the engine's defaults) ----
        internal static IEnumerable<Collider2D> Colliders(int layerMask, float minDepth, float maxDepth)
        {
            foreach (GameObject go in GameObject.LiveObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                float z = go.transform.position.z;
                if (z < minDepth || z > maxDepth) continue;
                foreach (Component c in go.components.ToList())
                    if (c is Collider2D col && col.InWorld) yield return col;
            }
        }

        static List<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
        {
            Vector2 dir = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders(layerMask, minDepth, maxDepth))
            {
                Shape2D shape = c.WorldShape();
                if (!shape.Cast(origin, dir, radius, distance, out float d, out Vector2 point, out Vector2 normal)) continue;
                hits.Add(new RaycastHit2D
                {
                    m_Collider = c,
                    m_Distance = d,
                    m_Point = point,
                    m_Normal = normal,
                });
            }
            return hits.OrderBy(h => h.m_Distance).ToList();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Cast(origin, 0f, direction, distance, layerMask, minDepth, maxDepth).FirstOrDefault();
        }

        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Fill(Cast(origin, radius, direction, distance, layerMask, minDepth, maxDepth), results);
        }

        static IEnumerable<Collider2D> InCircle(Vector2 point, float radius, int layerMask, float minDepth, float maxDepth)
        {
            return Colliders(layerMask, minDepth, maxDepth).Where(c => c.WorldShape().OverlapsCircle(point, radius));
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return InCircle(point, radius, layerMask, minDepth, maxDepth).ToArray();
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Fill(InCircle(point, radius, layerMask, minDepth, maxDepth).ToList(), results);
        }

        static int Fill<T>(List<T> found, T[] results)
        {
            int n = Math.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = found[i];
            return n;
        }

        // ---- stand-in only: the engine's messages, raised by the host or a test ----
        // The collider's object hears its messages, and its body's object if that is another one.
        static void Send(Collider2D to, string message, object value)
        {
            if (to == null || to.gameObject == null) return;
            Rigidbody2D rb = to.attachedRigidbody;
            EngineLoop.SendToScripts(message, value, to.gameObject, rb != null ? rb.gameObject : null);
        }

        // OnTriggerEnter2D(b) on a's scripts, then OnTriggerEnter2D(a) on b's (disabled scripts hear it too, as in the engine).
        public static void SendTriggerEnter(Collider2D a, Collider2D b) { Send(a, "OnTriggerEnter2D", b); Send(b, "OnTriggerEnter2D", a); }
        public static void SendTriggerExit(Collider2D a, Collider2D b) { Send(a, "OnTriggerExit2D", b); Send(b, "OnTriggerExit2D", a); }

        // OnCollision*2D on both sides, each with its Collision2D (collider = the other one). relativeVelocity,
        // point and normal are a's view; b's scripts get them with velocity and normal reversed. Without a
        // point: the nearest point of b's outline to a's centre; without a normal: from that point towards a.
        public static void SendCollisionEnter2D(Collider2D a, Collider2D b) { SendCollision("OnCollisionEnter2D", a, b, Vector2.zero, null, null); }

        static void SendCollision(string message, Collider2D a, Collider2D b, Vector2 relativeVelocity, Vector2? point, Vector2? normal)
        {
            Vector2 ca = a.bounds.center, cb = b.bounds.center;
            Vector2 p = point ?? b.WorldShape().ClosestOnOutline(ca);
            Vector2 n = normal ?? Direction(ca - p, p - cb, ca - cb);
            Send(a, message, MakeCollision(b, a, relativeVelocity, p, n));
            Send(b, message, MakeCollision(a, b, -relativeVelocity, p, -n));
        }

        static Vector2 Direction(params Vector2[] candidates)
        {
            foreach (Vector2 v in candidates) if (v.sqrMagnitude > 1e-10f) return v.normalized;
            return Vector2.up;
        }

        static Collision2D MakeCollision(Collider2D other, Collider2D self, Vector2 relativeVelocity, Vector2 point, Vector2 normal)
        {
            return new Collision2D
            {
                m_Collider = other,
                m_OtherCollider = self,
                m_RelativeVelocity = relativeVelocity,
                m_Contacts = new[]
                {
                    new ContactPoint2D { m_Point = point, m_Normal = normal, m_RelativeVelocity = relativeVelocity, m_Collider = other, m_OtherCollider = self },
                },
            };
        }
    }
}
