using UnityEngine;

public class Trapeze : MonoBehaviour
{
	/// <summary>
	/// Times in seconds.
	/// </summary>
	static float goneInterval = 30; 			// Time until trapeze reappears.
	static float appearedInterval = 20;			// Time elephant can hang.
	static float scoreInterval = 1; 			// Time between every score increase.
	static int hangTimeIntervalMin = 4; 		// Min amount of time which an elephant will hang for.
	static int hangTimeIntervalMax = 8; 		// Max amount of time which an elephant will hang for.

	public Animator animator;
	public GameObject hangingElephant;
	public Elephant storedElephant;

	public bool isIn;

	float timer;
	float scoreTimer;
	float hangTime;

	void Update()
	{
		timer += Time.deltaTime;

		// The Unity bool conversion treats a destroyed Elephant as absent.
		if(storedElephant)
		{
			scoreTimer += Time.deltaTime;

			if(scoreTimer >= scoreInterval)
			{
				BounceAudioManager.PlayTrapezeSound();
				ScoreCounter.UpdateCounter(BounceValues.trapezeScore, true, false);
				ScoreCounter.ShowScoreNotificationAtPosition(new Vector3(hangingElephant.transform.position.x, hangingElephant.transform.position.y + 1, hangingElephant.transform.position.z), ScoreTextSize.Medium);
				scoreTimer = 0;
			}

			// hangTime counts from the catch, since StoreElephant resets timer.
			if(timer >= hangTime)
			{
				// Let go of elephant.
				Vector3 pos = storedElephant.mTransform.position;
				pos.x = hangingElephant.transform.position.x;
				pos.y = hangingElephant.transform.position.y - 1.5f;
				storedElephant.mTransform.position = pos;
				// The stored elephant is revealed 1.5 units below the bar in place of the hanging
				// sprite.
				storedElephant.gameObject.SetActive(true);
				storedElephant.SetRandomAnimation();
				storedElephant = null;

				// Hide elephant on trapeze.
				hangingElephant.SetActive(false);

				// Bring trapeze out.
				animator.SetTrigger("Out");
				isIn = !isIn;
				timer = 0;
				scoreTimer = 0;
			}
		}
		else
		{
			// Trapeze In view.
			if(isIn && timer >= appearedInterval)
			{
				animator.SetTrigger("Out");
				isIn = !isIn;
				timer = 0;
			}
			// Trapeze not In view.
			else if(!isIn && timer >= goneInterval)
			{
				animator.SetTrigger("In");
				isIn = !isIn;
				timer = 0;
			}	
		}
	}

	public void StoreElephant(Elephant elephant)
	{
		// Store elephant, remove it from view.
		storedElephant = elephant;
		storedElephant.gameObject.SetActive(false);
		storedElephant.mRigidbody.velocity = Vector3.zero;

		// Show him on the trapeze.
		hangingElephant.SetActive(true);

		timer = 0;
		// Int Range excludes its maximum, giving 4 to 7 whole seconds.
		hangTime = Random.Range(hangTimeIntervalMin, hangTimeIntervalMax);
	}
}
