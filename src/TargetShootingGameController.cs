/*
 * Runs the target shooting minigame. StartGame resets the multiplier and the hit streak, then
 * schedules the first spawn and the first skillshot. While the game runs, Update spawns targets
 * from randomly chosen layers. The static OnBallHitTarget and OnMissedTarget grow or reset the
 * consecutive-hit streak, and that streak raises the score multiplier.
 */
using UnityEngine;

public class TargetShootingGameController : MiniGameController
{
	private static TargetShootingGameController instance = null;

	public TargetSpawningLayer[] targetSpawningLayers;
	public TargetShootingTarget skillshot;
	public Transform targetPool;

	private RandomPool layersPool;

	private float nextSpawnTime;
	private float skillshotSpawnTime;
	private float skillshotSpawnInterval;
	private int hitCounter;

	protected override void Awake()
	{
		base.Awake();

		instance = this;
		// Skillshots appear every 28% of the game's length; for example, a 60 second game gives
		// one every 16.8 seconds.
		skillshotSpawnInterval = gameDuration * 0.28f;
	}

	protected override void Start()
	{
		TimeBar.timeoutEvent += OnTimeOut;
		base.Start();
	}

	public override void StartGame()
	{
		base.StartGame();

		ScoreCounter.SetMultiplier(ScoreMultiplier.x1, false, MessagePosition.Mid);
		hitCounter = 0;
		nextSpawnTime = Time.time + 0.50f;
		skillshotSpawnTime = Time.time + skillshotSpawnInterval;
		TimeBar.StartCountDown(gameDuration);
	}

	private void Update()
	{
		if (Current.GameIsRunning())
		{
			// A spawn is due when the timer expires or no targets are active, so the field is
			// refilled at once when it empties. When a skillshot is due, it takes the place of a
			// normal target that frame.
			if (Time.time >= nextSpawnTime || GetNrofActiveTargets() == 0)
			{
				if (Time.time >= skillshotSpawnTime)
				{
					skillshot.ActivateSkillshot();
					skillshotSpawnTime = Time.time + skillshotSpawnInterval;
				}
				else if (GetRandomTargetSpawningLayer().CreateTarget())
				{
					// The timer only advances when a layer actually creates a target, so a failed
					// attempt is retried on the next frame.
					nextSpawnTime = Time.time + Random.Range(TargetShootingSettings.MinSpawnWaitTime, TargetShootingSettings.MaxSpawnWaitTime);
				}
			}
		}
	}
	
	private int GetNrofActiveTargets()
	{
		int nr = 0;

		for (int i = 0; i < targetSpawningLayers.Length; i++)
		{
			nr += targetSpawningLayers[i].GetNrofActiveTargets();
		}

		return nr;
	}

	public static void OnBallHitTarget(bool isGoodTarget)
	{
		if (instance != null && Current.GameIsRunning())
		{
			if (isGoodTarget)
			{
				instance.hitCounter++;

				// The streak keeps counting past each threshold, and ShouldIncreaseMultiplier
				// matches exact counts, so each threshold raises the multiplier once.
				if (TargetShootingSettings.ShouldIncreaseMultiplier(instance.hitCounter))
					ScoreCounter.IncreaseMultiplier(true, MessagePosition.High);
			}
			else
			{
				instance.hitCounter = 0;
				ScoreCounter.SetMultiplier(ScoreMultiplier.x1, false, MessagePosition.Mid);
			}
		}
	}

	public static void OnMissedTarget()
	{
		if (instance != null && Current.GameIsRunning())
		{
			instance.hitCounter = 0;
			ScoreCounter.SetMultiplier(ScoreMultiplier.x1, false, MessagePosition.Mid);
		}
	}

	public void OnTimeOut()
	{
	}

	public static Transform TargetPool
	{
		get { return instance.targetPool; }
	}

	private TargetSpawningLayer GetRandomTargetSpawningLayer()
	{
		if (layersPool == null)
		{
			// The pool is built on first use with one entry per layer and refilled once IsEmpty
			// reports true.
			layersPool = new RandomPool(targetSpawningLayers.Length);
		}
		else if (layersPool.IsEmpty())
		{
			layersPool.Refill();
		}

		return targetSpawningLayers[layersPool.GetRandomNumber()];
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		instance = null;
		TimeBar.timeoutEvent -= OnTimeOut;
	}

}
