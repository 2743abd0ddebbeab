/*
 * Drives a crocodile that swallows the ice cream. It keeps a static instance set in Awake. When
 * swallowing it takes the current IceSwirlManager level's colours, jumps to the cone and triggers
 * the mouth-closing animation. Its mouth splash objects and splash particles are switched on and
 * off together.
 */
using UnityEngine;

public class SwirlyCrocodile : MonoBehaviour
{
	public static SwirlyCrocodile instance;

	public ShaderMultiBuddyRecolorR multiBuddyRecolorR;

	public GameObject[] mouthSplashGameObjects;

	public Animator crocodileAnimator;

	public ParticleSystem iceCreamSplashParticles;

	Transform _transform;

	int _closeMouthKey = Animator.StringToHash("CloseMouth");
	bool _showMouthSplash = true;

	SwirlyCrocodile ()
	{
	}

	void Awake ()
	{
		if (instance != null)
		{
			// Destroy(this) removes only the duplicate component and leaves its GameObject in
			// place.
			Destroy(this);
		}
		else
		{
			instance = this;
		}

		_transform = transform;
	}

	public void SwallowIceCream ()
	{
		multiBuddyRecolorR.color = IceSwirlManager.level.color;
		multiBuddyRecolorR.shadingColor = IceSwirlManager.level.shadingColor;
		multiBuddyRecolorR.ManualUpdate();
		_transform.position = IceCreamCone.instance.Transform.position;
		crocodileAnimator.SetTrigger(_closeMouthKey);

	}

	public void MouthSplashParticles ()
	{
		// The flag starts true and is changed only by SetMouthSplashActive.
		if (_showMouthSplash)
		{
			iceCreamSplashParticles.Play();
		}
	}

	public void SetMouthSplashActive (bool isActive)
	{
		for (int i = 0; i < mouthSplashGameObjects.Length; i++)
		{
			mouthSplashGameObjects[i].SetActive(isActive);
		}

		_showMouthSplash = isActive;
	}
}
