/*
 * Circus elephant that plays its entry animation and, in Dive, joins the spawner's list of
 * elephants in play. Dive also becomes a dynamic body pushed up and to the left. Once it falls
 * below the bottom of the screen, Update reports it to the spawner and destroys it.
 * SetRandomAnimation picks one of three stunts after a bounce or a trapeze release.
 */
using UnityEngine;
using System.Collections.Generic;

public class Elephant : MonoBehaviour
{
	public Rigidbody2D mRigidbody;
	public Transform mTransform;
	public Animator mAnimator;
	public ElephantSpawner spawner;
	public List<Collider2D> colliders;

	public bool isDiva;

	public void Initialize()
	{
		mAnimator.SetTrigger("Enter");
	}

	void Update()
	{
		// If outside screen, destroy.
		if(mTransform.position.y < Camera.main.ScreenToWorldPoint(new Vector3(0, 0, Camera.main.nearClipPlane)).y)
		{
			spawner.RemoveElephant(this);
			Destroy(gameObject);
		}
	}

	public void SetRandomAnimation()
	{	
		// The int overload excludes 3, so 0, 1 and 2 are equally likely.
		switch(Random.Range(0,3))
		{
			case 0:
				mAnimator.SetTrigger("Dive");
				break;

			case 1:
				mAnimator.SetTrigger("Split");
				break;

			case 2:
				mAnimator.SetTrigger("Ballerina");
				break;
		}
	}

	public void Dive()
	{
		// Clearing the shared flag lets the spawner respawn again when the list empties.
		ElephantSpawner.isIntroducingElephant = false;
		spawner.AddElephant(this);
		mRigidbody.bodyType = RigidbodyType2D.Dynamic;
		mRigidbody.AddForce(new Vector2(-50, 100));
	}
}
