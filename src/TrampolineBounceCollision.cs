/*
 * Keeps an elephant bouncing on the trampoline. A contact plays a boing in a running game, kicks a
 * nearly stopped elephant upward at most once per cooldown, and boosts any slow bounce in
 * proportion to its speed. These forces apply whether or not the game is running.
 */
using UnityEngine;

public class TrampolineBounceCollision : MonoBehaviour
{
	Rigidbody2D mRigidbody;
	float emergencyBounceTimer;

	void Start()
	{
		mRigidbody = GetComponent<Rigidbody2D>();
	}

	void Update()
	{
		// Cooldown between emergency kicks, counted down every frame.
		if(emergencyBounceTimer > 0)
		{
			emergencyBounceTimer -= Time.deltaTime;
		}
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		// Trampoline.
		if(collision.gameObject.name == "TrampolineCollider")
		{
			if(MiniGameController.Current.GameIsRunning() == true)
			{
				BounceAudioManager.PlayBoingSound();
			}

			// Force elephant if 0 motion, independent of game.
			if(mRigidbody.velocity.magnitude < BounceValues.velocityLowestThreshold && emergencyBounceTimer <= 0)
			{
				// Vertical speed is cleared first so the kick always gives the same lift.
				Vector2 befVel = mRigidbody.velocity;
				befVel.y = 0;
				mRigidbody.velocity = befVel;
				mRigidbody.AddForce(new Vector2(0, BounceValues.forceAccelerationLowest));

				emergencyBounceTimer = BounceValues.timeBetweenEmergencyBounce;
			}

			// Force elephant above zero, independent of game.
			if(mRigidbody.velocity.magnitude < BounceValues.velocityThreshold)
			{
				// The force scales with speed; at speed 2 with a 0.1 increase, the push is 2.2
				// upward. After an emergency kick the measured speed is only the horizontal part,
				// so both pushes can apply on one contact.
				mRigidbody.AddForce(new Vector2(0, mRigidbody.velocity.magnitude * (1 + BounceValues.velocityPercentageIncrease)));
			}
		}
	}
}
