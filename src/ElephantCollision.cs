/*
 * Handles an elephant body's scoring and physics reactions. Update runs the score cooldown, checks
 * the spin bonus while the game runs, and shows a fall marker while the elephant is above the top
 * of the screen. Collisions react to the trampoline, trapeze, barricade and ring. Bounce points
 * and the ring bonus share one cooldown, so at most one of them scores every 0.5 seconds.
 */
using UnityEngine;

public class ElephantCollision : MonoBehaviour
{
	public Elephant mElephant;
	public Rigidbody2D mRigidbody;
	public GameObject mFallIndicator;

	/// <summary>
	/// Upward force given by the barricade after the elephant's vertical speed is cleared.
	/// </summary>
	static float forceAccelerationBarricade = 400;
	static float timeBetweenScore = 0.5f;

	float scoreTimer;
	float spinningTimer;

	/// <summary>
	/// Set while above the screen and cleared when the woo sound plays after the elephant comes
	/// back down in a running game.
	/// </summary>
	bool readyTowoo = false;
	bool isSpinning = false;
	bool spinningClockwise = false;

	void Start()
	{
		// These lookups replace whatever was assigned in the Inspector.
		mElephant = GetComponentInParent<Elephant>();
		mRigidbody = GetComponent<Rigidbody2D>();
	}

	void Update()
	{
		if(scoreTimer > 0)
		{
			scoreTimer -= Time.deltaTime;
		}

		if(MiniGameController.Current.GameIsRunning() == true)
		{
			CheckSpinBonus();
		}

		// Compares against the world y of the screen's top edge.
		if(transform.position.y > Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height, Camera.main.nearClipPlane)).y)
		{
			if(readyTowoo == false)
				readyTowoo = true;

			if(mFallIndicator.activeSelf == false)
				mFallIndicator.SetActive(true);

			// The marker sits at 80 percent of screen height, following the elephant's x.
			Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height * 0.8f, Camera.main.nearClipPlane));
			pos.x = transform.position.x;
			mFallIndicator.transform.position = pos;
		}
		else
		{
			if(readyTowoo == true && MiniGameController.Current.GameIsRunning() == true)
			{
				BounceAudioManager.PlayWooSound();
				readyTowoo = false;
			}

			if(mFallIndicator.activeSelf == true)
				mFallIndicator.SetActive(false);
		}
	}

	void CheckSpinBonus()
	{
		// Check if spinning.
		if(mRigidbody != null)
		{
			// Positive angular velocity is counter-clockwise in Unity 2D, so the sign sets the
			// direction flag when the speed first passes the requirement.
			if(isSpinning == false)
			{
				if(mRigidbody.angularVelocity > BounceValues.SpinBonusAngularVelocityRequirement)
				{
					isSpinning = true;
					spinningClockwise = false;
				}
				else if(mRigidbody.angularVelocity < (BounceValues.SpinBonusAngularVelocityRequirement * -1))
				{
					isSpinning = true;
					spinningClockwise = true;
				}
			}
			else
			{
				// The spin ends when speed in its own direction falls under the requirement;
				// spinning the other way also counts as ending it.
				if((mRigidbody.angularVelocity < BounceValues.SpinBonusAngularVelocityRequirement && spinningClockwise == false) ||
					(mRigidbody.angularVelocity > (BounceValues.SpinBonusAngularVelocityRequirement * -1) && spinningClockwise == true))
				{
					isSpinning = false;
					spinningTimer = 0;
				}
				else
				{
					spinningTimer += Time.deltaTime;

					// A bonus is paid each time the requirement is held in full; with a 2 second
					// requirement, a 5 second spin pays at 2 and at 4 seconds.
					if(spinningTimer >= BounceValues.SpinBonusTimeRequirement)
					{
						spinningTimer = 0;
						ScoreCounter.UpdateCounter(BounceValues.SpinBonusValue, true, false);
						ScoreCounter.ShowBonusNotification(BounceValues.SpinBonusName, MessagePosition.High, 0);
					}
				}
			}
		}
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		// Trampoline.
		if(collision.gameObject.name == "TrampolineCollider")
		{
			// Increase score.
			if(scoreTimer <= 0)
			{
				// Points need a running game, but the new stunt animation below plays either way.
				if(MiniGameController.Current.GameIsRunning() == true)
				{
					ScoreCounter.UpdateCounter(BounceValues.scorePerBounce, false, false);
					ScoreCounter.ShowScoreNotificationAtPosition(new Vector3(collision.transform.position.x, collision.transform.position.y + 1, collision.transform.position.z), ScoreTextSize.Medium);
					scoreTimer = timeBetweenScore;
				}
			}

			// Play a new round of animations.
			mElephant.SetRandomAnimation();
		}
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		// CheckIfTrapezeMustBeCaught.
		if(MiniGameController.Current.GameIsRunning() == true && collision.gameObject.name == "TrapezeCollider" && collision.gameObject.GetComponent<Trapeze>().isIn == true && collision.gameObject.GetComponent<Trapeze>().storedElephant == null && mElephant.isDiva == false)
		{
			// The elephant is caught only by a trapeze that is in view and empty, never as the
			// diva, and its rotation is cleared first.
			gameObject.transform.eulerAngles = new Vector3(0, 0, 0);
			collision.gameObject.GetComponent<Trapeze>().StoreElephant(mElephant);
		}
		else if(collision.gameObject.name == "Barricade")
		{
			if(MiniGameController.Current.GameIsRunning() == true)
			{
				BounceAudioManager.PlayBoingSound();
			}
			// Clearing vertical speed first makes each barricade bounce reach the same height
			// however fast the elephant fell.
			Vector2 befVel = mRigidbody.velocity;
			befVel.y = 0;
			mRigidbody.velocity = befVel;
			mRigidbody.AddForce(new Vector2(0, forceAccelerationBarricade));
		}
	}

	void OnTriggerExit2D(Collider2D collision)
	{
		if(MiniGameController.Current.GameIsRunning() == true)
		{
			// Check overthrow.
			if(collision.gameObject.name == "ScoreArea")
			{
				// Scored on leaving the ring; a bounce within the last 0.5 seconds blocks it, and
				// the ring object must have a BounceRingController.
				if(scoreTimer <= 0)
				{
					ScoreCounter.UpdateCounter(BounceValues.RingOfFireBonusValue, true, false);
					ScoreCounter.ShowBonusNotification(BounceValues.RingOfFireBonusName, MessagePosition.High, 0);
					scoreTimer = timeBetweenScore;
					collision.gameObject.GetComponent<BounceRingController>().animator.SetTrigger("ElephantEnter");
				}
			}
		}
	}
}
