/*
 * Holds the bounce game's scores, thresholds, durations and bonus labels as static fields, so
 * every script reads the same values without holding an instance. ManyElephantsBonusClaimed is the
 * field here that is cleared at runtime, by ElephantSpawner.Initialize.
 */
using UnityEngine;

public class BounceValues {
	#region Score Values
	public static int scorePerBounce = 10;
	public static int minusPerElephant = 10;
	#endregion

	#region Elephant Bounce
	public static float velocityThreshold = 10f;
	public static float velocityLowestThreshold = 6f;
	public static float velocityPercentageIncrease = 3f;
	public static float forceAccelerationLowest = 300f;
	public static float timeBetweenEmergencyBounce = 0.5f;
	#endregion
	public static string SpinBonusName = "Spin Bonus!";
	public static int SpinBonusValue = 50;
	/// <summary>
	/// The spin bonus is described by two thresholds, a time and an angular velocity.
	/// </summary>
	public static float SpinBonusTimeRequirement = 2;
	public static float SpinBonusAngularVelocityRequirement = 500;

	public static string RingOfFireBonusName = "Ring of Fire!";
	public static int RingOfFireBonusValue = 50;

	public static string ManyElephantsBonusName = "The 5th Elephant!";
	public static int ManyElephantsBonusRequirement = 5;
	/// <summary>
	/// Set once the bonus is paid; ElephantSpawner.Initialize clears it for each round.
	/// </summary>
	public static bool ManyElephantsBonusClaimed;
	public static int ManyElephantsBonusValue = 150;

	//Disco Mode
	public static int DiscoElephantsRequired = 4;
	public static string DiscoElephantsName = "Disco Mode!";

	public static float powerUpDuration = 10;

	public static float spawnInterval = 8;
	public static int targetScore = 25;
	public static float targetLifeDuration = 5;
	public static float targetWaitAtStart = 4;

	public static int trapezeScore = 10;
}
