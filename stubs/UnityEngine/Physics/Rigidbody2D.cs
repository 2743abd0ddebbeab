// Stand-in for the Unity engine's Rigidbody2D (UnityEngine): values kept, position/rotation read and write the
// transform, forces change velocity by their formulas; nothing is simulated.
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] RigidbodyType2D bodyTypeValue = RigidbodyType2D.Dynamic;
        [SerializeField] float massValue = 1f;
        [SerializeField] float gravityScaleValue = 1f;
        [SerializeField] bool simulatedValue = true;
        [SerializeField] float inertiaValue = -1f;

        Vector2 velocityValue;
        float angularVelocityValue;

        public Vector2 velocity { get { return velocityValue; } set { velocityValue = value; } }
        public float angularVelocity { get { return angularVelocityValue; } set { angularVelocityValue = value; } }
        public RigidbodyType2D bodyType { get { return bodyTypeValue; } set { bodyTypeValue = value; } }
        public bool isKinematic
        {
            get { return bodyTypeValue == RigidbodyType2D.Kinematic; }
            set { bodyTypeValue = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }
        public float gravityScale { get { return gravityScaleValue; } set { gravityScaleValue = value; } }
        public bool simulated { get { return simulatedValue; } set { simulatedValue = value; } }
        /// <summary>
        /// This is always the transform's position in this stub, whereas Unity computes it from the
        /// attached colliders' shapes and mass, so off-centre colliders never shift it here.
        /// </summary>
        public Vector2 worldCenterOfMass { get { return transform.position; } }

        // The rotational inertia: set, or from the attached colliders' shapes (a solid disc or box of this mass).
        public float inertia
        {
            get
            {
                if (inertiaValue >= 0f) return inertiaValue;
                // Only the first collider attached to this body counts, and any non-circle counts
                // as a solid box of its world bounds, while Unity combines every attached
                // collider's actual shape about the centre of mass.
                foreach (Collider2D c in GetComponentsInChildren<Collider2D>())
                {
                    if (c.attachedRigidbody != this) continue;
                    if (c is CircleCollider2D circle) { float r = circle.radius * circle.ScaleForRadius; return 0.5f * massValue * r * r; }
                    Bounds b = c.bounds;
                    return massValue * (b.size.x * b.size.x + b.size.y * b.size.y) / 12f;
                }
                return massValue;
            }
            set { inertiaValue = value; }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { Vector3 p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); }
        }

        public void MovePosition(Vector2 position) { this.position = position; }

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (bodyTypeValue != RigidbodyType2D.Dynamic || !simulatedValue) return;
            Vector2 dv = force / massValue;
            if (mode == ForceMode2D.Force) dv *= Time.fixedDeltaTime;
            velocityValue += dv;
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyTypeValue != RigidbodyType2D.Dynamic || !simulatedValue) return;
            AddForce(force, mode);
            Vector2 r = position - worldCenterOfMass;
            AddTorque(r.x * force.y - r.y * force.x, mode);
        }

        // Torque in N·m; angular velocity in degrees per second.
        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyTypeValue != RigidbodyType2D.Dynamic || !simulatedValue) return;
            float i = inertia;
            if (i <= 0f) return;
            float dw = torque / i;
            if (mode == ForceMode2D.Force) dw *= Time.fixedDeltaTime;
            angularVelocityValue += dw * Mathf.Rad2Deg;
        }

        // Nothing is simulated, so there is nothing to put to sleep.
        public void Sleep() { }
    }
}
