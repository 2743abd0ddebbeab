// Stand-in for the Unity engine's 2D joints (UnityEngine): values kept, nothing is simulated; Physics2D.BreakJoint
// (stand-in only) breaks one as the engine would.
namespace UnityEngine
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class Joint2D : Behaviour
    {
        [SerializeField] Rigidbody2D connectedBodyValue;
        [SerializeField] bool enableCollisionValue;
        [SerializeField] float breakForceValue = float.PositiveInfinity;
        [SerializeField] float breakTorqueValue = float.PositiveInfinity;

        public Rigidbody2D attachedRigidbody { get { return GetComponent<Rigidbody2D>(); } }
        public Rigidbody2D connectedBody { get { return connectedBodyValue; } set { connectedBodyValue = value; } }
        public bool enableCollision { get { return enableCollisionValue; } set { enableCollisionValue = value; } }
        public float breakForce { get { return breakForceValue; } set { breakForceValue = value; } }
        public float breakTorque { get { return breakTorqueValue; } set { breakTorqueValue = value; } }

        // No simulation: the joint bears no load unless a test sets one (SetReaction).
        public Vector2 reactionForce { get; private set; }

        // Stand-in only: the load the joint bears (what the simulation would compute).
        public void SetReaction(Vector2 force) { reactionForce = force; }
    }

    public class AnchoredJoint2D : Joint2D
    {
        [SerializeField] Vector2 anchorValue;
        [SerializeField] Vector2 connectedAnchorValue;
        [SerializeField] bool autoConfigureValue = true;

        public Vector2 anchor { get { return anchorValue; } set { anchorValue = value; } }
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

    public struct JointMotor2D
    {
        public float motorSpeed { get; set; }
        public float maxMotorTorque { get; set; }
    }

    public sealed class HingeJoint2D : AnchoredJoint2D
    {
        [SerializeField] bool useLimitsValue;
        [SerializeField] JointAngleLimits2D limitsValue;
        [SerializeField] bool useMotorValue;
        [SerializeField] JointMotor2D motorValue;

        public bool useLimits { get { return useLimitsValue; } set { useLimitsValue = value; } }
        public JointAngleLimits2D limits { get { return limitsValue; } set { limitsValue = value; } }
        public bool useMotor { get { return useMotorValue; } set { useMotorValue = value; } }
        public JointMotor2D motor { get { return motorValue; } set { motorValue = value; } }
    }

    public sealed class TargetJoint2D : Joint2D
    {
        [SerializeField] Vector2 targetValue;
        [SerializeField] bool autoConfigureTargetValue = true;
        [SerializeField] float maxForceValue = 1000f;

        public Vector2 target { get { return targetValue; } set { targetValue = value; } }
        public bool autoConfigureTarget { get { return autoConfigureTargetValue; } set { autoConfigureTargetValue = value; } }
        public float maxForce { get { return maxForceValue; } set { maxForceValue = value; } }
    }
}
