/*
 * Brings elephants into the ring and tracks those in play. The first spawn comes from Initialize,
 * which happens once. Later spawns come from Update when spawnInterval passes without a spawn or
 * dive, and from RemoveElephant when the last elephant falls out. Elephants join the list in Dive
 * and leave it in RemoveElephant, and the list size starts and stops the disco multiplier and pays
 * the many-elephants bonus.
 */
using UnityEngine;
using System.Collections.Generic;

public class ElephantSpawner : MonoBehaviour
{
	/// <summary>
	/// Shared with Elephant: Spawn sets it and Dive clears it, and while set a falling last
	/// elephant does not trigger an extra spawn.
	/// </summary>
	public static bool isIntroducingElephant = false;
	static Vector3 textPosition = new Vector3(0, 0, 0);

	public BouncePowerUpSystem powerUpSystem;
	public Animator discoBallAnimator;
	public Animator spotlightsAnimator;

	bool isDisco;
	int elephantsSpawned;

	List<Elephant> elephants = new List<Elephant>();

	/// <summary>
	/// Starting far below zero keeps Update from spawning until a spawn or dive resets the timer.
	/// </summary>
	float timer = -9999;
	float uniqueZValue;
	bool hasInitialized = false;

	void Update()
	{
		timer += Time.deltaTime;

		// Spawn resets the timer only in a running game; otherwise the test passes again every
		// frame without spawning.
		if(timer >= BounceValues.spawnInterval)
		{
			Spawn();
		}
	}

	public void Initialize()
	{
		if(hasInitialized == false)
		{
			// The bonus flag lives in BounceValues, so it is reset here for a new game.
			BounceValues.ManyElephantsBonusClaimed = false;
			Spawn();
			// A second elephant follows four seconds after the first.
			Invoke("Spawn", 4);
			hasInitialized = true;
		}
	}

	public void Terminate()
	{
		Destroy(this);
	}

	public void AddElephant(Elephant elephant)
	{
		elephants.Add(elephant);
		// Each dive restarts the interval, so the next timed spawn counts from the newest elephant
		// in play.
		timer = 0;

		// Equality fires only on the add that reaches the count, not again while more elephants
		// join.
		if(elephants.Count == BounceValues.DiscoElephantsRequired)
		{
			StartDisco();
		}

		if(elephants.Count == BounceValues.ManyElephantsBonusRequirement && BounceValues.ManyElephantsBonusClaimed == false)
		{
			ScoreCounter.UpdateCounter(BounceValues.ManyElephantsBonusValue, true, false);
			ScoreCounter.ShowBonusNotification(BounceValues.ManyElephantsBonusName, MessagePosition.High, 0);
			BounceValues.ManyElephantsBonusClaimed = true;
		}
	}

	public void RemoveElephant(Elephant elephant)
	{
		// Drop manure.
		GameObject bottom = (GameObject)Instantiate(Resources.Load("Bounce/ElephantBottom"));
		Vector3 pos = bottom.transform.position;
		pos.x = elephant.mTransform.position.x;
		bottom.transform.position = pos;

		// Update counter.
		if(MiniGameController.Current.GameIsRunning() == true)
		{
			// The configured penalty is negated here, so it is deducted from the score.
			ScoreCounter.UpdateCounter(-BounceValues.minusPerElephant, true, false);
			ScoreCounter.ShowScoreNotificationAtPosition(new Vector3(bottom.transform.position.x, bottom.transform.position.y + 1.5f, bottom.transform.position.z), ScoreTextSize.Medium);
		}

		// Remove does nothing for an elephant that never dived and so was never added.
		elephants.Remove(elephant);

		if(elephants.Count == 0 && isIntroducingElephant == false)
		{
			Spawn();
		}

		if(elephants.Count < BounceValues.DiscoElephantsRequired && isDisco == true)
		{
			StopDisco();
		}
	}

	void StartDisco()
	{
		isDisco = true;
		discoBallAnimator.SetTrigger("Start");
		spotlightsAnimator.SetTrigger("Disco");
		// Disco doubles the score until StopDisco returns it to x1.
		ScoreCounter.SetMultiplier(ScoreMultiplier.x2, true, MessagePosition.High, 0);
		ScoreCounter.ShowMessageAtPosition(textPosition, BounceValues.DiscoElephantsName, false, true, ScoreTextSize.Medium);
	}

	void StopDisco()
	{
		isDisco = false;
		discoBallAnimator.SetTrigger("End");
		spotlightsAnimator.SetTrigger("DiscoExit");
		ScoreCounter.SetMultiplier(ScoreMultiplier.x1, false, MessagePosition.Mid, 0);
	}

	void Spawn()
	{
		if(MiniGameController.Current.GameIsRunning() == true)
		{
			// Spawn ing.
			GameObject elephantObject;
			// The fifth elephant, arriving while four are in play, is the diva, which the trapeze
			// will not catch.
			if(elephants.Count == 4)
			{
				elephantObject = (GameObject)Instantiate(Resources.Load("Bounce/ElephantDiva"));
			}
			else
			{
				elephantObject = (GameObject)Instantiate(Resources.Load("Bounce/Elephant"));
			}
			elephantObject.GetComponent<Elephant>().spawner = this;
			Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * 1.11f, Screen.height * 0.725f, Camera.main.nearClipPlane));
			// y comes from 72.5 percent of screen height, while x is fixed at 3.4 world units.
			pos.x = 3.4f;
			pos.z = uniqueZValue;

			elephantObject.transform.position = pos;
			timer = 0;
			isIntroducingElephant = true;
			elephantObject.GetComponent<Elephant>().Initialize();
			elephantsSpawned ++;
			// Depth drops 0.2 per spawn, as 0, -0.2, -0.4, so no two elephants share a z.
			uniqueZValue -= 0.2f;
		}
	}
}
