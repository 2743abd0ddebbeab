// Stand-in for the Unity engine's Rigidbody (UnityEngine): values kept, position/rotation read and write the transform,
// forces change velocity by their formulas; nothing is simulated.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Rigidbody : Component
    {
        [SerializeField] float massValue = 1f;
        [SerializeField] bool useGravityValue = true;
        [SerializeField] bool isKinematicValue;

        Vector3 velocityValue, angularVelocityValue;

        public Vector3 velocity { get { return velocityValue; } set { velocityValue = value; } }
        // Radians per second, as the engine's.
        public Vector3 angularVelocity { get { return angularVelocityValue; } set { angularVelocityValue = value; } }
        public bool useGravity { get { return useGravityValue; } set { useGravityValue = value; } }
        public bool isKinematic { get { return isKinematicValue; } set { isKinematicValue = value; } }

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

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematicValue) return;
            velocityValue += Change(force, mode, massValue);
        }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }

        // As the engine's, a body at rest sleeps: its kinetic energy per unit mass under the sleep threshold (0.005).
        public bool IsSleeping() { return 0.5f * (velocityValue.sqrMagnitude + angularVelocityValue.sqrMagnitude) < 0.005f; }
    }
}
