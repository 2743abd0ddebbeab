/*
 * HideIceSwirlCone hides the cone, plays the crocodile's splash and chew, returns all used swirl
 * lines and nodes to the manager, then plays a swallow sound 0.8 seconds later.
 */
using UnityEngine;
using DG.Tweening;

public class IceSwirlAnimationEvents : MonoBehaviour
{
	public void HideIceSwirlCone()
	{
		IceCreamCone.instance.SetVisible(false);
		SwirlyCrocodile.instance.MouthSplashParticles();
		IceSwirlManager.instance.ReturnAllUsedIceSwirlLinesAndNodes();

		AudioManager.Instance.PlaySFX(Resources.Load<AudioClip>("Sounds/crocodileChew"));

		// DOTween's delayed call schedules the swallow without a coroutine.
		DOVirtual.DelayedCall(.8f, CrocSwallowSound);
	}

	private void CrocSwallowSound()
	{
		AudioManager.Instance.PlaySFX(Resources.Load<AudioClip>("Sounds/crocodileSwallow"));
	}
}
