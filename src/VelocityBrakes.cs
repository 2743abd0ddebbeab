using UnityEngine;

/// <summary>
/// maximumMagnitude is unused; the speed cap is 6 units per second.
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
		mRigidbody.velocity = Vector2.ClampMagnitude(mRigidbody.velocity, 6);
	}
}
