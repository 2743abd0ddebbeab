/*
 * A pooled cannonball that is either created from a Resources prefab or reused, then pushed toward
 * the aim point with a single impulse. Its first collision decides the shot: hitting a target
 * calls the target's OnHit and can earn a multi-hit bonus, while hitting scenery first reports a
 * miss to the game controller. Passing forward through the skillshot ring's trigger counts as a
 * ring hit. Activate resets the flags, and these flags decide whether Deactivate still reports a
 * miss, so a shot that already hit or missed is not reported again.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetShootingBall : MonoBehaviour, IPoolable
{
	public TrailRenderer[] trails;

	/// <summary>
	/// Impulse magnitude used by ShootAway; it is shared by all balls.
	/// </summary>
	private static float maxForce = 80f;

	/// <summary>
	/// True until the ball's first contact in this flight; only a first contact with non-target
	/// scenery counts as a miss.
	/// </summary>
	private bool firstCollision = true;
	private bool reportMissOnDeactivate = true;

	private Transform mTransform;
	private Rigidbody mRigidbody;
	private Collider mCollider;

	private bool hasMissed;
	private bool enteredRingOfFire;
	private int collisionStayCount;
	private Vector3 ringOfFireEntryPosition;

	/// <summary>
	/// Targets hit during the current flight; its count drives the double and triple hit bonuses,
	/// and Activate clears it.
	/// </summary>
	private List<TargetShootingTarget> hitTargets;

	public static TargetShootingBall Create(Vector3 position)
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("TargetShooting/Ball"));
		go.transform.position = position;
		TargetShootingBall ball = go.GetComponent<TargetShootingBall>();

		// Init runs only here, so a ball must come from Create before Activate or Deactivate can
		// use the cached components and list.
		ball.Init();

		return ball;
	}

	private void Init()
	{
		mTransform = transform;
		mRigidbody = GetComponent<Rigidbody>();
		mCollider = GetComponent<Collider>();
		hitTargets = new List<TargetShootingTarget>();

		SetTrailRenderer();
	}

	public void Activate()
	{
		firstCollision = true;
		hasMissed = false;
		reportMissOnDeactivate = true;
		enteredRingOfFire = false;
		collisionStayCount = 0;
		hitTargets.Clear();

		mRigidbody.angularVelocity = Vector3.zero;
		mRigidbody.velocity = Vector3.zero;
		mTransform.rotation = Quaternion.identity;
		mCollider.enabled = true;

		gameObject.SetActive(true);

		SetTrailRenderer();
	}

	public void Deactivate()
	{
		if (reportMissOnDeactivate)
			TargetShootingGameController.OnMissedTarget();

		gameObject.SetActive(false);
	}

	public void ShootAway(Vector3 towardPosition)
	{
		// Subtract current position from towardPosition to get the direction vector
		var directionVector = towardPosition - mTransform.position;
		// Normalizing keeps the launch speed the same whatever the aim distance; Impulse applies
		// the whole velocity change at once.
		mRigidbody.AddForce(directionVector.normalized * maxForce, ForceMode.Impulse);
	}

	private void Update()
	{
		// A ball that falls below y -35 or flies past z 30 is handed back to the cannon's pool.
		if (mTransform.position.y < -35f || mTransform.position.z > 30f)
		{
			TargetShootingCannon.Instance.ReturnBallToPool(this);
		}
	}

	////////////////////////////////////////////////////////////////////////////////

	public void OnCollisionEnter(Collision collision)
	{
		// Once a ball has missed, later contacts are ignored, so bouncing into a target afterwards
		// can't score or play an effect.
		if (!hasMissed)
		{
			if (firstCollision)
				DisableTrailRenderers();

			bool shouldPlayEffect = false;
			Vector3 collisionPoint = collision.contacts[0].point;
			// The component is looked up on the root, so hitting any child collider of a target
			// counts as hitting that target.
			TargetShootingTarget target = collision.transform.root.GetComponent<TargetShootingTarget>();
			TargetShootingBall otherBall = collision.gameObject.GetComponent<TargetShootingBall>();

			if (target != null)
			{
				// The skillshot ring is scored only through its trigger in OnTriggerExit, so
				// touching it directly is not a hit. A target that was already hit still clears
				// the miss report below.
				if (!target.HasBeenHit() && target.targetType != ShootingTargetType.Skillshot)
				{
					target.OnHit(collisionPoint);
					shouldPlayEffect = true;
					hitTargets.Add(target);

					CheckForMultiTargetBonus();
				}

				reportMissOnDeactivate = false;
			}
			else if (otherBall == null && firstCollision) // Disregard if ball bumps into another ball, or if ball hit target before
			{
				TargetShootingGameController.OnMissedTarget();
				ScoreCounter.ShowMessageAtPosition(collisionPoint, "Miss!", true);

				hasMissed = true;
				reportMissOnDeactivate = false;
				shouldPlayEffect = true;
			}

			// This is set after both branches, so a ball that hits a target first and scenery
			// later is not called a miss.
			firstCollision = false;

			if (shouldPlayEffect)
			{
				Vector3 effectPosition = GetParticleEffectPosition(collisionPoint, collision.collider.gameObject, target);
				PlayEffectAtImpactPoint(effectPosition, target);
			}
		}
	}

	public void OnTriggerEnter(Collider trigger)
	{
		TargetShootingTarget target = trigger.GetComponentInParent<TargetShootingTarget>();

		if (target != null && target.targetType == ShootingTargetType.Skillshot)
		{
			Debug.Log("Entered Ring of Fire!");
			enteredRingOfFire = true;
			ringOfFireEntryPosition = mTransform.position;
		}
	}

	public void OnTriggerExit(Collider trigger)
	{
		TargetShootingTarget target = trigger.GetComponentInParent<TargetShootingTarget>();

		if (target != null && target.targetType == ShootingTargetType.Skillshot && enteredRingOfFire)
		{
			// The sign of the z change tells which way the ball crossed. For example, entering at
			// z 5 and leaving at z 6 gives +1, which is a hit; leaving back out at z 4 gives -1,
			// and nothing happens.
			Vector3 directionVector = mTransform.position - ringOfFireEntryPosition;
			Debug.Log("Exited ring of fire in direction: " + directionVector.z);

			if (directionVector.z > 0f)
			{
				target.OnHit(ringOfFireEntryPosition);
				firstCollision = false;
				reportMissOnDeactivate = false;

				DisableTrailRenderers();
			}
		}
	}

	private void CheckForMultiTargetBonus()
	{
		// Only exact counts of 2 and 3 are checked. A second hit awards 50, a third adds 100 on
		// top, and a fourth adds nothing. Any bomb among the hits cancels the bonus.
		if (hitTargets.Count == 2 && !HitTargetsContainsBomb())
		{
			ScoreCounter.UpdateCounter(50, true);
			ScoreCounter.ShowBonusNotification("Double Hit!");
		}
		else if (hitTargets.Count == 3 && !HitTargetsContainsBomb())
		{
			ScoreCounter.UpdateCounter(100, true);
			ScoreCounter.ShowBonusNotification("Triple Hit!");
		}
	}

	private bool HitTargetsContainsBomb()
	{
		for (int i = 0; i < hitTargets.Count; i++)
		{
			if (hitTargets[i].targetType == ShootingTargetType.Bomb)
				return true;
		}

		return false;
	}

	private Vector3 GetParticleEffectPosition(Vector3 impactPoint, GameObject hitObject, TargetShootingTarget hitTarget)
	{
		// A ray is cast from the camera through the impact point's screen position, and the method
		// returns where that ray meets the hit object. This moves the effect onto the visible
		// surface. If the ray never meets that object, the contact point is used instead.
		Ray ray = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(impactPoint));
		RaycastHit[] hits = Physics.RaycastAll(ray);

		for (int i = 0; i < hits.Length; i++)
		{
			if (hits[i].collider.gameObject == hitObject)
				return hits[i].point;
		}

		return impactPoint;
	}

	public void OnCollisionStay(Collision collision)
	{
		if (collision.transform.root.GetComponent<TargetShootingTarget>() == null)	// If collided with anything else than target
		{
			// The count covers physics steps in contact with non-target objects over the whole
			// flight; ending contact doesn't reset it, only Activate does.
			collisionStayCount++;

			if (collisionStayCount > 10)
			{
				// Ball is possibly stuck between target and other objects. Disable collider to allow it
				// to continue without colliding (minigame doesen't revive itself otherwise)
				mCollider.enabled = false;
			}
		}
	}

	private void SetTrailRenderer()
	{
		// With the multiplier's integer value n, only trails[n-1] is enabled; if n-1 falls outside
		// the array, every trail is off.
		int trailId = (int)ScoreCounter.GetMultiplier();
		trailId--;

		for (int i = 0; i < trails.Length; i++)
		{
			trails[i].enabled = (i == trailId);
		}
	}

	private void DisableTrailRenderers()
	{
		for (int i = 0; i < trails.Length; i++)
		{
			trails[i].enabled = false;
		}
	}

	private void PlayEffectAtImpactPoint(Vector3 impactPoint, TargetShootingTarget hitTarget)
	{
		TargetShootingAudio.PlayBallHitSfx();

		// Misses show smoke, bombs show an explosion and other targets show hit sparks; each
		// effect is destroyed after 3 seconds.
		string prefab = "TargetShooting/ParticlesSmoke";
		if (hitTarget != null)
		{
			if (hitTarget.targetType == ShootingTargetType.Bomb)
				prefab = "TargetShooting/ExplosionParticles";
			else
				prefab = "TargetShooting/HitParticles";
		}

		GameObject go = (GameObject)Instantiate(Resources.Load(prefab));
		go.transform.position = impactPoint;
		go.transform.rotation = Quaternion.identity;
		Destroy(go, 3f);
	}

}
