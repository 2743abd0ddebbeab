// Stand-in for the Unity engine's Rigidbody (UnityEngine): values kept, position/rotation read and write the transform,
// forces change velocity by their formulas; nothing is simulated.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126,
    }

    public class Rigidbody : Component
    {
        [SerializeField] float massValue = 1f;
        [SerializeField] float dragValue;
        [SerializeField] bool useGravityValue = true;
        [SerializeField] bool isKinematicValue;
        [SerializeField] bool detectCollisionsValue = true;
        [SerializeField] RigidbodyConstraints constraintsValue;

        Vector3 velocityValue, angularVelocityValue;
        bool sleeping;

        public Vector3 velocity { get { return velocityValue; } set { velocityValue = value; } }
        // Radians per second, as the engine's.
        public Vector3 angularVelocity { get { return angularVelocityValue; } set { angularVelocityValue = value; } }
        public float mass { get { return massValue; } set { massValue = Mathf.Max(value, 1e-7f); } }
        public float drag { get { return dragValue; } set { dragValue = value; } }
        public bool useGravity { get { return useGravityValue; } set { useGravityValue = value; } }
        public bool isKinematic { get { return isKinematicValue; } set { isKinematicValue = value; } }
        public bool detectCollisions { get { return detectCollisionsValue; } set { detectCollisionsValue = value; } }
        public RigidbodyConstraints constraints { get { return constraintsValue; } set { constraintsValue = value; } }
        internal Vector3 worldCenterOfMass { get { return transform.position; } }

        // That of a solid box the size of the attached colliders' bounds (a 1 m box without colliders).
        internal Vector3 inertiaTensor
        {
            get
            {
                Vector3 s = Vector3.one;
                bool any = false;
                Bounds all = new Bounds();
                foreach (Collider c in GetComponentsInChildren<Collider>())
                {
                    if (c.attachedRigidbody != this) continue;
                    if (!any) { all = c.bounds; any = true; } else all.Encapsulate(c.bounds);
                }
                if (any) s = all.size;
                float k = massValue / 12f;
                return new Vector3(k * (s.y * s.y + s.z * s.z), k * (s.x * s.x + s.z * s.z), k * (s.x * s.x + s.y * s.y));
            }
        }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public void MovePosition(Vector3 position) { transform.position = position; }

        static Vector3 Change(Vector3 amount, ForceMode mode, float mass)
        {
            switch (mode)
            {
                case ForceMode.Force: return amount / mass * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return amount * Time.fixedDeltaTime;
                case ForceMode.Impulse: return amount / mass;
                default: return amount;
            }
        }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematicValue) return;
            Vector3 dv = Change(force, mode, massValue);
            if ((constraintsValue & RigidbodyConstraints.FreezePositionX) != 0) dv.x = 0f;
            if ((constraintsValue & RigidbodyConstraints.FreezePositionY) != 0) dv.y = 0f;
            if ((constraintsValue & RigidbodyConstraints.FreezePositionZ) != 0) dv.z = 0f;
            velocityValue += dv;
            sleeping = false;
        }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }
        public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }

        // World-axis torque over the inertia tensor's diagonal (the principal axes taken as the world's).
        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (isKinematicValue) return;
            Vector3 i = inertiaTensor;
            Vector3 perUnit = mode == ForceMode.Force || mode == ForceMode.Impulse
                ? new Vector3(i.x > 0f ? torque.x / i.x : 0f, i.y > 0f ? torque.y / i.y : 0f, i.z > 0f ? torque.z / i.z : 0f)
                : torque;
            Vector3 dw = mode == ForceMode.Force || mode == ForceMode.Acceleration ? perUnit * Time.fixedDeltaTime : perUnit;
            if ((constraintsValue & RigidbodyConstraints.FreezeRotationX) != 0) dw.x = 0f;
            if ((constraintsValue & RigidbodyConstraints.FreezeRotationY) != 0) dw.y = 0f;
            if ((constraintsValue & RigidbodyConstraints.FreezeRotationZ) != 0) dw.z = 0f;
            angularVelocityValue += dw;
            sleeping = false;
        }

        // Pushes away from the explosion (its point lowered by upwardsModifier), falling off linearly to 0 at the
        // radius (0: no limit); bodies beyond the radius are untouched.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 center = worldCenterOfMass;
            float dist = Vector3.Distance(center, explosionPosition);
            if (explosionRadius > 0f && dist > explosionRadius) return;
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 dir = center - from;
            dir = dir.sqrMagnitude > 0f ? dir.normalized : Vector3.up;
            float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            AddForce(dir * explosionForce * scale, mode);
        }

        public void Sleep() { sleeping = true; }
        public void WakeUp() { sleeping = false; }
        public bool IsSleeping() { return sleeping; }
    }
}
