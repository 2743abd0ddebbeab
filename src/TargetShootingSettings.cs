/*
 * Inspector-tuned difficulty values exposed through static properties that read the current score
 * multiplier. Higher multipliers scale how long targets stay visible and how long the controller
 * waits between spawns. Two hit counts set when the multiplier rises. When no settings object
 * exists, the timing properties return 1 and ShouldIncreaseMultiplier returns false.
 */
using UnityEngine;

public class TargetShootingSettings : MonoBehaviour 
{
	private static TargetShootingSettings instance = null; 

	[Range(0f, 1f)]
	[Header("Modifies time target is visible when multiplier is active")]
	public float x2MultiplierTimeModifier;
	[Range(0f, 1f)]
	public float x3MultiplierTimeModifier;

	[Header("Modifies how often new targets are spawned")]
	public float smallestWaitTimeBeforeNewTargetIsSpawned;
	public float longestWaitTimeBeforeNewTargetIsSpawned;
	[Range(0f, 1f)]
	public float x2MultiplierMinWaitTimeModifier;
	[Range(0f, 1f)]
	public float x2MultiplierMaxWaitTimeModifier;
	[Range(0f, 1f)]
	public float x3MultiplierMinWaitTimeModifier;
	[Range(0f, 1f)]
	public float x3MultiplierMaxWaitTimeModifier;

	[Header("Number of consecutive hits to get score multiplier")]
	public int nrofHitsToX2Multiplier;
	public int nrofHitsToX3Multiplier;

	private void Awake()
	{
		instance = this;
	}	

	public static float VisibleTimeModifier
	{
		get
		{
			if (instance != null)
			{
				switch (ScoreCounter.GetMultiplier())
				{
					case ScoreMultiplier.x2:
						// Any multiplier other than x2 or x3 leaves the visible time unscaled at
						// 1.
						return instance.x2MultiplierTimeModifier; 

					case ScoreMultiplier.x3:
						return instance.x3MultiplierTimeModifier;

					default:
						return 1.0f;
				}
			}

			return 1.0f;
		}
	}

	public static float MaxSpawnWaitTime
	{
		get
		{
			if (instance != null)
			{
				switch (ScoreCounter.GetMultiplier())
				{
					case ScoreMultiplier.x2:
						// The wait bound is the base value times the modifier; for example, a
						// longest wait of 4 seconds and a modifier of 0.5 give 2 seconds at x2.
						return instance.x2MultiplierMaxWaitTimeModifier * instance.longestWaitTimeBeforeNewTargetIsSpawned;
					
					case ScoreMultiplier.x3:
						return instance.x3MultiplierMaxWaitTimeModifier * instance.longestWaitTimeBeforeNewTargetIsSpawned;

					default:
						return instance.longestWaitTimeBeforeNewTargetIsSpawned;
				}
			}

			return 1.0f;
		}
	}

	public static float MinSpawnWaitTime
	{
		get
		{
			if (instance != null)
			{
				switch (ScoreCounter.GetMultiplier())
				{
					case ScoreMultiplier.x2:
						return instance.x2MultiplierMinWaitTimeModifier * instance.smallestWaitTimeBeforeNewTargetIsSpawned;
					
					case ScoreMultiplier.x3:
						return instance.x3MultiplierMinWaitTimeModifier * instance.smallestWaitTimeBeforeNewTargetIsSpawned;

					default:
						return instance.smallestWaitTimeBeforeNewTargetIsSpawned;
				}
			}

			return 1.0f;
		}
	}

	public static bool ShouldIncreaseMultiplier(int nrofHits)
	{
		if (instance != null)
		{
			// Only an exact match counts, so each threshold raises the multiplier once as the
			// streak grows. For example, with thresholds 3 and 6, the 3rd and the 6th consecutive
			// hits each step it up.
			if (nrofHits == instance.nrofHitsToX2Multiplier)
				return true;

			if (nrofHits == instance.nrofHitsToX3Multiplier)
				return true;
		}

		return false;
	}

	private void OnDestroy()
	{
		instance = null;
	}

}
