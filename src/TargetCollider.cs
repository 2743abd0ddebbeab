/*
 * Passes trigger contact from an object named ElephantBody on to its target's hit handler.
 */
using UnityEngine;

public class TargetCollider : MonoBehaviour
{
	public Target target;

	void OnTriggerEnter2D(Collider2D collision)
	{
		if(collision.gameObject.name == "ElephantBody")
		{
			target.OnElephantCollision();
		}
	}
}
