// Stand-in for the Unity engine's Physics (UnityEngine): settings kept, rays answered from the colliders' shapes;
// nothing is simulated. Stand-in only: Send* raise the trigger and collision messages as the engine would.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector3 gravity { get; set; }

        static Physics()
        {
            ResetAll();
            EngineLoop.RegisterSystem("physics3d", reset: ResetAll);
        }

        static void ResetAll()
        {
            gravity = new Vector3(0f, -9.81f, 0f);
        }

        // ---- queries (triggers included, as the engine's default) ----
        static List<RaycastHit> Cast(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (GameObject go in GameObject.LiveObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Component comp in go.components.ToList())
                {
                    if (!(comp is Collider c) || !c.InWorld) continue;
                    if (c.RayEnter(ray, maxDistance, out float d, out Vector3 n))
                        hits.Add(new RaycastHit { m_Collider = c, m_Distance = d, m_Point = ray.GetPoint(d), m_Normal = n });
                }
            }
            return hits.OrderBy(h => h.m_Distance).ToList();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = Cast(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Count > 0;
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray, maxDistance, layerMask).ToArray();
        }

        // ---- stand-in only: the engine's messages, raised by the host or a test ----
        // The collider's object hears its messages, and its body's object if that is another one.
        static void Send(Collider to, string message, object value)
        {
            if (to == null || to.gameObject == null) return;
            Rigidbody rb = to.attachedRigidbody;
            EngineLoop.SendToScripts(message, value, to.gameObject, rb != null ? rb.gameObject : null);
        }

        // OnTriggerEnter(b) on a's scripts (and its body's object's), then OnTriggerEnter(a) on b's.
        public static void SendTriggerEnter(Collider a, Collider b) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); }
        public static void SendTriggerStay(Collider a, Collider b) { Send(a, "OnTriggerStay", b); Send(b, "OnTriggerStay", a); }
        public static void SendTriggerExit(Collider a, Collider b) { Send(a, "OnTriggerExit", b); Send(b, "OnTriggerExit", a); }

        // OnCollision* on both sides, each with its Collision (collider = the other one). relativeVelocity, point and
        // normal are a's view; b's scripts get velocity and normal reversed. Without a point: the centre of the
        // overlap of the two bounds; without a normal: from b's centre towards a's.
        public static void SendCollisionEnter(Collider a, Collider b) { SendCollision("OnCollisionEnter", a, b, Vector3.zero, null, null); }

        static void SendCollision(string message, Collider a, Collider b, Vector3 relativeVelocity, Vector3? point, Vector3? normal)
        {
            Bounds ba = a.bounds, bb = b.bounds;
            Vector3 p = point ?? (Vector3.Max(ba.min, bb.min) + Vector3.Min(ba.max, bb.max)) * 0.5f;
            Vector3 n = normal ?? ((ba.center - bb.center).sqrMagnitude > 1e-10f ? (ba.center - bb.center).normalized : Vector3.up);
            Send(a, message, MakeCollision(b, a, relativeVelocity, p, n));
            Send(b, message, MakeCollision(a, b, -relativeVelocity, p, -n));
        }

        static Collision MakeCollision(Collider other, Collider self, Vector3 relativeVelocity, Vector3 point, Vector3 normal)
        {
            return new Collision
            {
                m_Collider = other,
                m_RelativeVelocity = relativeVelocity,
                m_Contacts = new[] { new ContactPoint { m_Point = point, m_Normal = normal, m_ThisCollider = self, m_OtherCollider = other } },
            };
        }
    }
}
