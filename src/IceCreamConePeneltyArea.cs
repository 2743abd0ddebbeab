/*
 * Reports a tip-over to the swirl manager whenever an ice swirl node enters this trigger during
 * the score count.
 */
using UnityEngine;

public class IceCreamConePeneltyArea : MonoBehaviour {

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (IceSwirlManager.instance.isPerformingScoreCount)
		{
			// Report to Score Manager (damage score)
			if (other.CompareTag("IceSwirl"))
			{
				IceSwirlManager.instance.ReportIceCreamTipOver();
			}
		}
	}
}
