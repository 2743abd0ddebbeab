/*
 * Blocks until an object named ElephantBody enters its 2D trigger, then plays its Hide animation
 * and switches its trigger off until Activate runs again.
 */
using UnityEngine;

public class Barricade : MonoBehaviour {

	public bool isActive;

	public Animator mAnimator;
	public Collider2D trigger;

	public void Activate() {
		trigger.enabled = true;
		isActive = true;
	}

	public void Deactivate() {
		trigger.enabled = false;
		isActive = false;
	}

	void OnTriggerEnter2D( Collider2D collision) {
        if (collision.gameObject.name == "ElephantBody")
        {
            mAnimator.SetTrigger("Hide");
            Deactivate();
        }
	}
}
