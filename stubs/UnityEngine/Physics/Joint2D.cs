// Stand-in for the Unity engine's 2D joints (UnityEngine): values kept, nothing is simulated.
namespace UnityEngine
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class Joint2D : Behaviour
    {
        [SerializeField] Rigidbody2D connectedBodyValue;
        [SerializeField] bool enableCollisionValue;
        [SerializeField] float breakForceValue = float.PositiveInfinity;

        public Rigidbody2D connectedBody { get { return connectedBodyValue; } set { connectedBodyValue = value; } }
        public bool enableCollision { get { return enableCollisionValue; } set { enableCollisionValue = value; } }
        /// <summary>
        /// In this stub a joint never breaks, whatever its breakForce, whereas Unity breaks the
        /// joint once the reaction force exceeds it.
        /// </summary>
        public float breakForce { get { return breakForceValue; } set { breakForceValue = value; } }
    }

    public class AnchoredJoint2D : Joint2D
    {
        [SerializeField] Vector2 connectedAnchorValue;
        [SerializeField] bool autoConfigureValue = true;

        public Vector2 connectedAnchor { get { return connectedAnchorValue; } set { connectedAnchorValue = value; } }
        public bool autoConfigureConnectedAnchor { get { return autoConfigureValue; } set { autoConfigureValue = value; } }
    }

    public sealed class FixedJoint2D : AnchoredJoint2D
    {
    }

    public struct JointAngleLimits2D
    {
        public float min { get; set; }
        public float max { get; set; }
    }

    public sealed class HingeJoint2D : AnchoredJoint2D
    {
        [SerializeField] bool useLimitsValue;
        [SerializeField] JointAngleLimits2D limitsValue;

        public bool useLimits { get { return useLimitsValue; } set { useLimitsValue = value; } }
        public JointAngleLimits2D limits { get { return limitsValue; } set { limitsValue = value; } }
    }

    public sealed class TargetJoint2D : Joint2D
    {
        [SerializeField] Vector2 targetValue;

        public Vector2 target { get { return targetValue; } set { targetValue = value; } }
    }
}
