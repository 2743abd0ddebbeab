/*
 * Target that scores when an elephant hits it and otherwise leaves after targetLifeDuration. Both
 * paths play an animation and disable the collider, and Remove then spawns the next target through
 * the spawner and destroys this one.
 */
using UnityEngine;

public class Target : MonoBehaviour
{
	public TargetSpawner spawner;
	public Animator mAnimator;
	public Collider2D mCollider;

	private float timer;

	void Update()
	{
		timer += Time.deltaTime;

		if(timer >= BounceValues.targetLifeDuration)
		{
			mAnimator.SetTrigger("Exit");
			ToggleCollider();
			// Setting -999 pushes the timeout far ahead, so Exit and the toggle run only once.
			timer = -999;
		}
	}

	public void ToggleCollider()
	{
		// A toggle rather than a plain disable, so each path must flip it exactly once to leave it
		// off.
		mCollider.enabled = !mCollider.enabled;
	}

	public void Remove()
	{
		// Spawning the replacement before destroying keeps one target cycling after another.
		spawner.Spawn();
		Destroy(gameObject);
	}

	public void OnElephantCollision()
	{
		if(MiniGameController.Current.GameIsRunning() == true)
		{
			ScoreCounter.UpdateCounter(BounceValues.targetScore, true, false);
			ScoreCounter.ShowScoreNotificationAtPosition(new Vector3(transform.position.x, transform.position.y + 1), ScoreTextSize.Huge);
			BounceAudioManager.PlayHitTargetSound();
		}

		mAnimator.SetTrigger("Hit");
		// The collider is turned off and the timeout held back so one target scores only once.
		ToggleCollider();
		timer = -999;
	}
}
