/*
 * Runs an eating sequence as a per-frame state machine: Digest raises the jaw until it is up, then
 * keeps the hot dog or spits it out and asks the spawner for a new one; Swallow destroys the hot
 * dog and clears both references; Burp lowers the jaw and ends in None. The timer counts while
 * timerRunning is set and is reset on Swallow, and SetTimeLimits picks the per-size bounds that
 * GetScoreBasedOffTime turns into a score.
 */
using UnityEngine;

public class Eater : MonoBehaviour {

	public Jaw jaw;
	public EaterEyes eyes;
	public Animator eaterAnimator;
	public Animator lightAnimator;
	public Animator timerAnimator;

	public ParticleAnimationEvents particleAnimationEvents;

	public HotDog currentHotDog;
	public HotDogSpawner spawner;

	public InstructionHandHD instructionHand;
	public FlipCounter counter;
	public RectTransform timerTransform;

	public bool timerRunning;
	public bool dragDogInstructionsShowing;

	public enum State
	{
		Chew,
		Digest,
		Swallow,
		Burp,
		Wait,
		None
	}

	public State state = State.None;
	bool eatenDog;
	float timer;

	float timerMin;
	float timerMax;

	void Update () {

		if(timerRunning)
		{
			timer += Time.deltaTime;
		}

		switch(state)
		{
			case State.Digest:
				if(!jaw.IsJawInPosition(Vector2.up))
				{
					jaw.direction = Vector2.up;
					jaw.MoveJaw();
				}
				else
				{
					if(currentHotDog.isDigestable)
					{
						eatenDog = true;
					}
					else
					{
						eatenDog = false;
						currentHotDog.SpitOut();

						lightAnimator.SetTrigger("redLight");
						timerAnimator.SetTrigger("End");

						spawner.shouldSpawn = true;
					}

					// The timer stops in both branches, and since the switch is read once per
					// Update, Swallow runs on the next frame and zeroes it there.
					timerRunning = false;

					state = State.Swallow;
				}

				break;
		case State.Swallow:

			if(eatenDog)
			{
				HotDogSounds.PlayCheer();
			}

			Destroy(currentHotDog.gameObject);
			timer = 0.0f;
				currentHotDog = null;
				jaw.currentHotDog = null;

				state = State.Burp;

				break;

		case State.Burp:

			jaw.direction = Vector2.down;

				if(!jaw.IsJawInPosition(Vector2.down))
				{
					jaw.MoveJaw();

					if(jaw.IsJawInPosition(Vector2.down))
					{
						jaw.direction = Vector2.zero;


						if(eatenDog)
						{
							HotDogSounds.PlayBurp();

							eatenDog = false;
						}


						state = State.None;

					}

				}

				break;

		}
	}

	public void SetTimeLimits(HotDog.Size size)
	{
		switch(size)
		{
			case HotDog.Size.Small:
						timerMin = 0.1f;
						timerMax = 3.0f;
						break;

			case HotDog.Size.Medium: 
						timerMin = 0.3f;
						timerMax = 4.0f;
						break;

			case HotDog.Size.Large:
						timerMin = 0.5f;
						timerMax = 5.0f;
						break;

		}
	}

	/// <summary>
	/// Example: at or below timerMin the score is 50; inside the range it is 40 minus the truncated
	/// 30 × timer/timerMax, so a Medium dog eaten at 2.0 s scores 40 - (int)(0.5 × 30) = 25; past
	/// timerMax it is 10.
	/// </summary>
	public int GetScoreBasedOffTime()
	{
		if(timer <= timerMin)
		{
			return 50;
		}
		else if(timer > timerMin && timer <= timerMax)
		{
			float lerp = timer / timerMax;

			int penalty = (int)(lerp*30.0f);

			return 40 - penalty;
		}
		else 
		{
			return 10;
		}
	}

}
