/*
 * A shootable target that pops up, stays visible for a limited time, and is then either hit or
 * leaves. A coroutine counts down its visible time and moves bird and cloud targets along their
 * layer's spawn curve. When time runs out, the coroutine triggers the exit animation and an escape
 * sound. OnHit scores the hit and reports it to the game controller. OnTargetMovedOut removes the
 * target from its layer and then hides it, destroys it or keeps it for the pool. The time bar's
 * timeout event sends any target that is still showing away early.
 */
using DG.Tweening;
using UnityEngine;

public class TargetShootingTarget : MonoBehaviour, IPoolable
{
	public int score;
	public float visibleForSeconds;
	public ShootingTargetType targetType;
	public Animator extraHitAnimator;

	private ParticleSystem fireParticles;

	private bool hasBeenHit;
	private bool isMovingOut;
	private bool isPooledTarget;

	private Animator animator;
	private AudioSource targetAudio;
	private TargetSpawningLayer spawningLayer;
	private Transform mTransform;
	private GameObject[] childObjects;
	private Vector3 gotAwayMessagePos;

	private const string hitTrigger = "Hit";
	private const string timeoutTrigger = "Timeout";
	private const string popupTrigger = "Popup";

	public static TargetShootingTarget Create(ShootingTargetType type, Vector3 position)
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("TargetShooting/" + type.ToString()));
		go.transform.position = position;

		TargetShootingTarget target = go.GetComponent<TargetShootingTarget>();
		// Only targets made here are marked as pooled. Others are destroyed when they move out,
		// except the skillshot, which is only hidden.
		target.isPooledTarget = true;

		return target;
	}

	private void Start()
	{
		fireParticles = GetComponentInChildren<ParticleSystem>();
		targetAudio = GetComponent<AudioSource>();
		animator = GetComponent<Animator>();

		// The animator's state behaviour needs a reference to this target; Activate and
		// ActivateSkillshot set it again.
		if (animator.GetBehaviour<TargetShootingTargetSMBehaviour>() != null)
			animator.GetBehaviour<TargetShootingTargetSMBehaviour>().target = this;

		mTransform = transform;
		childObjects = new GameObject[mTransform.childCount];

		for (int i = 0; i < childObjects.Length; i++)
		{
			childObjects[i] = mTransform.GetChild(i).gameObject;
		}

		// The skillshot starts hidden and only appears through ActivateSkillshot; every other
		// target starts its countdown right away.
		if (targetType != ShootingTargetType.Skillshot)
		{
			StartCoroutine(WaitAndExitRoutine());
		}
		else
		{
			gameObject.SetActive(false);
		}

		TimeBar.timeoutEvent += HandleTimeoutEvent;
	}
	
	public void HandleTimeoutEvent()
	{
		if (!hasBeenHit && !isMovingOut)
		{
			if (targetAudio != null)
				targetAudio.Stop();

			if (IsMovingTarget(targetType))
			{
				// Moving targets fly 5 units up over half a second instead of playing the timeout
				// animation.
				mTransform.DOMoveY(mTransform.position.y + 5f, 0.5f).SetEase(Ease.InBack);
			}
			else if (targetType != ShootingTargetType.Skillshot)
			{
				animator.SetTrigger(timeoutTrigger);
			}
		}
	}

	public void Activate()
	{
		TimeBar.timeoutEvent += HandleTimeoutEvent;

		hasBeenHit = false;
		isMovingOut = false;
		mTransform.SetParent(null);
		ActivateChildren(true);
		animator.SetTrigger(popupTrigger);

		if (animator.GetBehaviour<TargetShootingTargetSMBehaviour>() != null)
			animator.GetBehaviour<TargetShootingTargetSMBehaviour>().target = this; 

		if (targetAudio != null)
			targetAudio.Play();

		StartCoroutine(WaitAndExitRoutine());
	}

	public void Deactivate()
	{
		TimeBar.timeoutEvent -= HandleTimeoutEvent;

		// Parks the target far away at (1000, 1000, 1000) under the shared pool transform, with
		// its children hidden.
		mTransform.position = Vector3.one * 1000;
		mTransform.SetParent(TargetShootingGameController.TargetPool);
		ActivateChildren(false);
	}

	private void ActivateChildren(bool setActive)
	{
		for (int i = 0; i < childObjects.Length; i++)
		{
			childObjects[i].SetActive(setActive);
		}
	}

	public void ActivateSkillshot()
	{
		if (targetType == ShootingTargetType.Skillshot)
		{
			// Viewport (0.5, 0.5, 0.5) is the centre of the screen, half a unit in front of the
			// camera; the warning is shown there.
			ScoreCounter.ShowMessageAtPosition(Camera.main.ViewportToWorldPoint(Vector3.one * 0.5f), "Get ready...", false, true);
			
			gameObject.SetActive(true);
			hasBeenHit = false;
			animator.SetTrigger(popupTrigger);
			extraHitAnimator.Play("Default");
			targetAudio.Play();

			if (animator.GetBehaviour<TargetShootingTargetSMBehaviour>() != null)
				animator.GetBehaviour<TargetShootingTargetSMBehaviour>().target = this; 
		}
	}

	private System.Collections.IEnumerator WaitAndExitRoutine()
	{
		bool isMovingTarget = IsMovingTarget(targetType);
		// The multiplier shortens the visible time; for example, 4 seconds with an x2 modifier of
		// 0.75 gives 3 seconds.
		float totalWaitTime = visibleForSeconds * TargetShootingSettings.VisibleTimeModifier;
		float waitTime = totalWaitTime;

		while (!hasBeenHit && waitTime > 0f && MiniGameController.Current.GameIsRunning())
		{
			waitTime -= Time.deltaTime;

			if (isMovingTarget)
				mTransform.position = spawningLayer.SpawnLine.GetPointOnCurve(waitTime / totalWaitTime);

			yield return null;
		}

		// The target escapes only if its time ran out while the game was running; a hit or the end
		// of the game skips the escape.
		if (!hasBeenHit && MiniGameController.Current.GameIsRunning())
		{
			isMovingOut = true;

			if (targetAudio != null)
				targetAudio.Stop();
			
			SetGotAwayMessagePosition(isMovingTarget);
			animator.SetTrigger(timeoutTrigger);

			TargetShootingAudio.PlayEscapeSfx(targetType);
		}
	}

	private void SetGotAwayMessagePosition(bool isMovingTarget)
	{
		if (isMovingTarget)
		{
			Vector3 position = Camera.main.WorldToViewportPoint(mTransform.position);
			// For a moving target the message goes 20% across the screen, at the target's height
			// and depth; a static target uses its first child's position instead.
			position.x = 0.20f;
			gotAwayMessagePos = Camera.main.ViewportToWorldPoint(position);
		}
		else
		{
			gotAwayMessagePos = mTransform.GetChild(0).position;
		}
	}

	public void OnHit(Vector3 collisionPoint)
	{
		// Repeat hits do nothing, so a ball contact and a ring pass can't score the same target
		// twice.
		if (!hasBeenHit)
		{
			hasBeenHit = true;
			bool isBomb = targetType == ShootingTargetType.Bomb;
			bool isSkillshot = targetType == ShootingTargetType.Skillshot;

			if (isSkillshot)
			{
				extraHitAnimator.SetTrigger(hitTrigger);

				fireParticles.Play();
			}
			else
			{
				animator.SetTrigger(hitTrigger);
			}

			if (MiniGameController.Current.GameIsRunning())
			{
				// The second argument is true for bombs and skillshots, the same value the ball's
				// multi-hit bonuses pass.
				ScoreCounter.UpdateCounter(score, isBomb || isSkillshot);

				if (isSkillshot)
				{
					ScoreCounter.ShowBonusNotification("Ring of Fire!");
				}
				else
				{
					ScoreCounter.ShowScoreNotificationAtPosition(collisionPoint);
					// A bomb reports a bad hit, which resets the streak and the multiplier; the
					// skillshot leaves the streak unchanged.
					TargetShootingGameController.OnBallHitTarget(!isBomb);
				}

				if (isBomb)
				{
					Camera.main.transform.DOShakePosition(2f, new Vector3(2f, 2f, 0f), 15, 45f);
					Handheld.Vibrate();
				}
			}

			if (targetAudio != null && targetType != ShootingTargetType.Skillshot)
				targetAudio.Stop();

			TargetShootingAudio.PlayTargetHitSfx(targetType);
		}
	}

	public void OnTargetMovedOut()
	{
		// A bomb that leaves without being hit adds the magnitude of its score; for example, a
		// score of -50 adds 50.
		if (MiniGameController.Current.GameIsRunning() && targetType == ShootingTargetType.Bomb && !hasBeenHit)
		{
			ScoreCounter.UpdateCounter(Mathf.Abs(score), false);
			ScoreCounter.ShowMessageAndScoreAtPosition(gotAwayMessagePos, "Fizzled!");
		}
		
		if (spawningLayer != null)
			spawningLayer.RemoveTarget(this, isPooledTarget);

		// The skillshot is a scene object that ActivateSkillshot reuses, so it is only hidden.
		// Pooled targets are left alive, and RemoveTarget is told they are pooled.
		if (targetType == ShootingTargetType.Skillshot)
		{
			gameObject.SetActive(false);
		}
		else if (!isPooledTarget)
		{
			Destroy(gameObject);
		}
	}

	public void SetSpawningLayer(TargetSpawningLayer layer)
	{
		spawningLayer = layer;
	}

	public bool HasBeenHit()
	{
		return hasBeenHit;
	}

	public static int GetRarity(ShootingTargetType targetType)
	{
		switch (targetType)
		{
			case ShootingTargetType.Bird:		return 2;
			case ShootingTargetType.Bunny:		return 2;
			case ShootingTargetType.Bomb:		return 1;
			default:
				return 3;
		}
	}

	/// <summary>
	/// Only these types are moved along the spawn curve by WaitAndExitRoutine and flown upward on
	/// timeout.
	/// </summary>
	public static bool IsMovingTarget(ShootingTargetType targetType)
	{
		switch (targetType)
		{
			case ShootingTargetType.Bird:		return true;
			case ShootingTargetType.Cloud:		return true;
			default:
				return false;
		}
	}

	private void OnDestroy()
	{
		TimeBar.timeoutEvent -= HandleTimeoutEvent;
	}
}
