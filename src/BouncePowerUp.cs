/*
 * Power-up pickup whose first trigger contact with an object named TrampolineCollider sleeps its
 * body and grants a power-up through the shared system. It then plays "Take" and disables its
 * collider, and the claimed flag keeps a second contact from granting again.
 */
using UnityEngine;

public class BouncePowerUp : MonoBehaviour
{
	public Rigidbody2D mRigidbody;
	public Collider2D mCollider;
	public Animator mAnimator;
	public BouncePowerUpSystem powerUpSystem;

	private bool claimed = false;

	void OnTriggerEnter2D(Collider2D collision)
	{
		if(collision.gameObject.name == "TrampolineCollider" && claimed == false)
		{
			mRigidbody.Sleep();
			powerUpSystem.ActivatePowerUp();
			mAnimator.SetTrigger("Take");
			mCollider.enabled = false;
			claimed = true;
		}
	}
}
