/*
 * Plays the trampoline's Bounce animation whenever an object named ElephantBody collides with it.
 */
using UnityEngine;

public class TrampolineCollision : MonoBehaviour
{
	public Animator animator;

	void OnCollisionEnter2D(Collision2D collision)
	{
		if(collision.gameObject.name == "ElephantBody")
		{
			animator.SetTrigger("Bounce");
		}
	}
}
