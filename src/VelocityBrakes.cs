using UnityEngine;

/// <summary>
/// Caps each axis of the speed at maximumMagnitude's x and y, in units per second.
/// </summary>
public class VelocityBrakes : MonoBehaviour
{
	public Vector2 maximumMagnitude;

	Rigidbody2D mRigidbody;

	void Start()
	{
		mRigidbody = GetComponent<Rigidbody2D>();
	}

	void Update()
	{
		mRigidbody.velocity = Vector2.Max(-maximumMagnitude, Vector2.Min(mRigidbody.velocity, maximumMagnitude));
	}
}
