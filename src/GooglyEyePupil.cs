using System;
using UnityEngine;

public class GooglyEyePupil : MonoBehaviour
{
	public RectTransform eyeCenter;
	
	RectTransform rectTransform;
	float movementRadius;

	Vector2 targetPosition;

	bool isFlipped;

	void Awake ()
	{
		rectTransform = GetComponent<RectTransform>();
		movementRadius = CalculateMovementRadius();

		targetPosition = rectTransform.anchoredPosition;

		// A negative world x-scale means the eye is mirrored, so horizontal directions must be
		// flipped.
		isFlipped = rectTransform.lossyScale.x < 0f;
	}

	/// <summary>
	/// The pupil's starting distance from its anchor sets both how far it may move and its follow
	/// speed.
	/// </summary>
	float CalculateMovementRadius ()
	{
		Vector2 pos = rectTransform.anchoredPosition;
		return Mathf.Sqrt(pos.x * pos.x + pos.y * pos.y);
	}

	public void LookAt (Vector3 position)
	{
		// Convert our target world position to viewport position
		position = Camera.main.WorldToViewportPoint(position);

		// Vector to position viewport difference from my own position
		Vector3 dir = position - Camera.main.WorldToViewportPoint(eyeCenter.position);
		dir.z = 0f;
		LookAtDirection(dir);
	}

	public void LookAtDirection (Vector3 direction)
	{
		// If is mirrored, mirror the direction so the pupil looks in the correct realtive direction
		if (isFlipped)
		{
			direction = new Vector3(direction.x * -1f, direction.y, direction.z);
		}

		// A zero direction normalizes to zero, so the pupil returns to the eye center.
		targetPosition = eyeCenter.anchoredPosition3D + direction.normalized * movementRadius;
	}

	void Update ()
	{
		// The step scales with the radius, so larger eyes move their pupils faster.
		rectTransform.anchoredPosition3D = Vector3.Slerp(rectTransform.anchoredPosition3D, targetPosition, Time.deltaTime * movementRadius);
	}
}
