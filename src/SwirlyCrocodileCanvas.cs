/*
 * Moves the crocodile's eyes on a canvas. Appear places them at a random x below the screen and
 * eases them up. Disappear drops them quickly and clears the cone position. While a cone position
 * is set, Update eases the eyes' x toward it.
 */
using UnityEngine;
using DG.Tweening;

public class SwirlyCrocodileCanvas : MonoBehaviour
{
	public GooglyEyes googlyEyes;

	public Transform crocEyeTransform;

	public static SwirlyCrocodileCanvas instance;

	float _offsetX = 175f;

	float _onScreenY = -16f;

	float _offScreenY = -51f;

	Vector2 conePosition = Vector2.zero;

	static float crocodileSpeed = 0.005f;

	SwirlyCrocodileCanvas ()
	{
	}

	void Awake ()
	{
		if (instance != null)
		{
			Destroy(this);
		}
		else
		{
			instance = this;
		}
	}

	void Update ()
	{
		// Vector2.zero means no cone, so a cone sitting exactly at x 0, y 0 is not followed.
		if (conePosition != Vector2.zero)
		{
			if (crocEyeTransform.position.x != conePosition.x)
			{
				// A fixed factor of 0.005 closes 0.5% of the remaining gap per frame, so the
				// approach speed depends on frame rate and the x seldom reaches the target
				// exactly.
				crocEyeTransform.position = Vector3.Lerp(crocEyeTransform.position, new Vector3(conePosition.x, crocEyeTransform.position.y, crocEyeTransform.position.z), crocodileSpeed);
			}
		}
	}

	public void FocusEyesOn (Transform target)
	{
		googlyEyes.LookAtSpecificEyeTarget(target);
	}

	public void Appear ()
	{
		// Random.Range with the bounds reversed (175, -175) still returns a value between them.
		crocEyeTransform.localPosition = new Vector3(Random.Range(_offsetX, -_offsetX), _offScreenY, crocEyeTransform.localPosition.z);
		crocEyeTransform.DOLocalMoveY(_onScreenY, 3f).SetEase(Ease.OutCubic);
	}

	public void Disappear ()
	{
		crocEyeTransform.DOLocalMoveY(_offScreenY, 0.2f).SetEase(Ease.InQuart);

		conePosition = Vector2.zero;
	}

	public void SetConePosition (Vector2 setConePosition)
	{
		conePosition = setConePosition;
	}
}
