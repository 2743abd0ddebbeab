/*
 * Animates one giraffe. Each frame its eyes follow the ball set in the shared ballToLookAt, or the
 * hoop when none is set. Two countdown timers drive a delayed cheer and an exit that deactivates
 * the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Giraffe : MonoBehaviour {
	public List<BBall> balls;
	public GooglyEyes eyes;
	public Animator animator;

	public static Transform ballToLookAt = null;

	private static float leaveTime = 3;
	private static Vector2 hoopPosition = new Vector2(0, -0.48f);
	private float cheerTimer;
	private float leaveTimer;

	[HideInInspector]
	public bool shouldReEnter;
	
	/// <summary>
	/// Leaving lasts from Exit until leaveTimer reaches zero or below.
	/// </summary>
	public bool isLeaving {
		get { return leaveTimer > 0;}
	}

	public void Exit() {
		leaveTimer = leaveTime;
		animator.SetTrigger ("Exit");
	}

	public void Cheer() {
		// A random delay of up to one second staggers the cheers when several giraffes cheer at
		// once.
		cheerTimer = Random.Range (0, 1f);
	}

	void Update() {
		if (ballToLookAt == null) {
			eyes.LookAtDirection (hoopPosition);
		} else {
			eyes.LookAtSpecificEyeTarget(ballToLookAt);
		}

		if( isLeaving ) {
			leaveTimer -= Time.deltaTime;
			if( !isLeaving ) {
				// Turning the object off and back on in the same frame restarts it when Score has
				// asked for a re-entry.
				gameObject.SetActive(false);
				if (shouldReEnter){
					gameObject.SetActive(true);
					shouldReEnter = false;
				}
			}
		}

		if (cheerTimer > 0) {
			cheerTimer -= Time.deltaTime;
			if(cheerTimer <= 0 ) {
				animator.SetTrigger("Cheer");
			}
		}
	}


}
