/*
 * Weakens the joints of every ice swirl node that stays inside this trigger.
 */
using UnityEngine;

public class IceCreamConeOverhangArea : MonoBehaviour {
	private void OnTriggerStay2D(Collider2D other)
	{
		if (other.CompareTag("IceSwirl"))
		{
			var node = other.GetComponent<IceSwirlNode>();
			node.WeakenJoints();
		}
	}
}
