/*
 * Aims the cannon at a crosshair every frame and fires balls from a pool. Update turns the base
 * around its own up axis and points the pipe straight at the crosshair. FireAt takes a pooled ball
 * or creates one at the mouth, launches it, triggers the Shoot animation and plays the shot sound.
 * Balls come back through ReturnBallToPool. An animator state behaviour sets ReadyToFire back to
 * true.
 */
using UnityEngine;

public class TargetShootingCannon : MonoBehaviour 
{ 
	public Transform crosshair;
	public Transform mouth;
	public Transform cannonBase;
	public Transform cannonPipe;

	private static TargetShootingCannon instance = null; 
	private Animator animator;
	private ObjectPool ballPool;
	private bool readyToFire = true;

	public static TargetShootingCannon Instance
	{
		get { return instance; }
	}

	void Awake()
	{ 
		instance = this;
		animator = GetComponent<Animator>();
		ballPool = new ObjectPool();
	}
	
	public bool ReadyToFire
	{
		get
		{
			return readyToFire;
		}
		set
		{
			readyToFire = value;
		}
	}

	void Update()
	{
		RotateGunBaseTowardCrosshair();
		RotateGunPipeTowardsCrosshair();
	}

	private void RotateGunBaseTowardCrosshair()
	{
		// The vector runs from the crosshair to the base. Projecting it onto the plane of the
		// base's up axis keeps the base turning only around that axis.
		Vector3 targetPositionBase = cannonBase.position - crosshair.position;
		Vector3 rotatedTargetPosition = Vector3.ProjectOnPlane(targetPositionBase, cannonBase.up);
		cannonBase.rotation = Quaternion.LookRotation(rotatedTargetPosition, cannonBase.up);
	}

	private void RotateGunPipeTowardsCrosshair()
	{
		Vector3 targetPosition = cannonPipe.position - crosshair.position;
		Vector3 rotationAxis = Vector3.Cross(targetPosition, cannonPipe.right);
		cannonPipe.rotation = Quaternion.LookRotation(targetPosition, rotationAxis);
	}
	
	public void FireAt(Vector3 position)
	{
		var ball = GetNewBall();

		ball.ShootAway(position);
		animator.SetTrigger("Shoot");

		TargetShootingAudio.PlayCannonShotSfx();
	}

	private TargetShootingBall GetNewBall()
	{
		// A null from the pool means no ball is free, so a new one is created; for a reused ball,
		// only its position is set here.
		var ball = (TargetShootingBall)ballPool.GetObjectFromPool();

		if (ball != null)
		{
			ball.transform.position = mouth.position;
			return ball;
		}

		return TargetShootingBall.Create(mouth.position);
	}

	public void ReturnBallToPool(TargetShootingBall ball)
	{
		ballPool.AddObjectToPool(ball);
	}

	private void OnDestroy()
	{
		instance = null;
		ballPool = null;
	}

}
