/*
 * Spawns a frog prefab and moves it between tweened and physics control: JumpToPoint tweens it to
 * a point and, at the catapult point, loads it into the catapult; AddForce launches it as a
 * ragdoll with an impulse scaled from a 0..1 charge; LandOnPlatform freezes it and parents it to
 * the platform. The frog reports to FrogGameController when it lands, or on destruction if it
 * never landed, and its body colliders stay registered with FrogColliderManager from Start to
 * OnDestroy.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class FrogProjectile : MonoBehaviour {
	const string jumpTrigger = "Jump";
	const string idleTrigger = "Idle";
	const string returnToIdle = "returnToIdle";
	public Rigidbody mainRigidbody;
	public GameObject body;
    public Animator animator;

	Rigidbody[] rigidbodies;
	Transform mTransform;
	CollisionDetector collisionDetector;
	bool hasLanded;

    /// <summary>
    /// Create calls Init itself, so the cached transform, rigidbodies and collision detector are
    /// ready before the caller positions the frog.
    /// </summary>
    public static FrogProjectile Create()
    {
        GameObject GO = (GameObject)GameObject.Instantiate(Resources.Load("FrogBog/Frog"));

        FrogProjectile frog = GO.GetComponent<FrogProjectile>();
        frog.Init();
        return frog;
    }

	void Start()
	{
		FrogColliderManager.RegisterFrog(this, body.GetComponents<Collider>());
	}

	void Init()
	{
		mTransform = transform;
		rigidbodies = GetComponentsInChildren<Rigidbody>();
		collisionDetector = GetComponentInChildren<CollisionDetector>();
		collisionDetector.SetIgnoredColliders(GetComponentsInChildren<Collider>());
	}

	public void AddForce(float force)
	{
		float minForce = 500;
		float maxForce = 800;

		// The input is a 0..1 charge: 0 gives 500 and 1 gives 800.
		force = minForce + ((maxForce - minForce) * force);

		// Example: a full charge of 1 gives 800, so the impulse is (0, 800, 400), sending the frog
		// up and forward along z.
		Vector3 forceVector = new Vector3(0, 1.0f, 0.5f) * force;

		// Unparenting first lets the body fly free of whatever it was parented to, such as a
		// platform it landed on earlier.
		mTransform.parent = null;
		MakeRagdoll(true);
		mainRigidbody.AddForce(forceVector, ForceMode.Impulse);

		AudioCollection.PlayRandomSoundFromCollection("FrogCroaks", Random.Range(0.95f, 1.1f));
	}

	IEnumerator ShowTrailWhenFallingDown()
	{

		while (mainRigidbody.velocity.y >= 0)
		{
			yield return null;
		}

		collisionDetector.detectedCollisionEvent += OnDetectedCollision;
	}

	void OnDetectedCollision(Collision collision, CollisionDetector detector)
	{
		collisionDetector.detectedCollisionEvent -= OnDetectedCollision;
	
	}

	public void MakeRagdoll(bool isRagdoll)
	{
		// Zeroing the velocities in both directions means a ragdoll starts from rest before the
		// impulse, and a landed frog stops dead when it turns kinematic.
		for (int i = 0; i < rigidbodies.Length; i++)
		{
			rigidbodies[i].velocity = Vector3.zero;
			rigidbodies[i].angularVelocity = Vector3.zero;
			rigidbodies[i].isKinematic = !isRagdoll;
			rigidbodies[i].useGravity = isRagdoll;
		}
	}

	public void JumpToPoint(Transform point, bool pointIsCatapult)
	{
		Sequence seq = DOTween.Sequence();

		seq.Append(mTransform.DORotate(point.rotation.eulerAngles, 0.1f, RotateMode.Fast));
		seq.Append(mTransform.DOMove(point.position, 0.3f).OnComplete(()=>
		           {
		           	if(pointIsCatapult)
					{
						FrogCatapult.LoadWithFrog(this);
					}
		}));
		animator.SetBool(returnToIdle, !pointIsCatapult);
		animator.SetTrigger(jumpTrigger);

		seq.Play();
	}

	public void PositionAtPoint(Transform point)
	{
		mTransform.position = point.position;
		mTransform.rotation = point.rotation;
	}

	public void LandOnPlatform(Transform platform)
	{
        MakeRagdoll(false);
		mTransform.parent = platform;
		hasLanded = true;
		FrogGameController.OnFrogLanded(true);
	}

	void OnDestroy()
	{
		FrogColliderManager.UnregisterFrog(this, body.GetComponents<Collider>());

		// A frog destroyed before LandOnPlatform is reported as a failed landing.
		if(!hasLanded)
		{
			FrogGameController.OnFrogLanded(false);
		}
		collisionDetector.detectedCollisionEvent -= OnDetectedCollision;
	}
}
