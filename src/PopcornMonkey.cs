/*
 * Monkey in the bag whose nose stays out of physics while the animator plays. Appear fires the
 * trigger, and MonkeyNoseBehaviour later hands the nose to physics.
 */
using UnityEngine;

public class PopcornMonkey : MonoBehaviour
{
    private Animator animator;
    public Rigidbody2D noseRigidBody;
    public Collider2D noseCollider;
    public GooglyEyes eyes;

    void Awake()
    {
        animator = GetComponent<Animator>();
        MonkeyNoseBehaviour noseBehaviour = animator.GetBehaviour<MonkeyNoseBehaviour>();
        noseBehaviour.monkey = this;
        EnableNose(false);
    }

    public void Appear()
    {
        animator.SetTrigger("Appear");
    }

    public void EnableNose(bool enable)
    {
        noseCollider.enabled = enable;
        // A kinematic body ignores forces, so a disabled nose stays put.
        noseRigidBody.isKinematic = !enable;
    }

    public void EnableAnimator(bool enable)
    {
        animator.enabled = enable;
    }
}
