/*
 * When one of the three named basketballs hits this collider, it plays a random bounce sound and
 * the giraffe's hit animation.
 */
using UnityEngine;

public class GiraffeCollision : MonoBehaviour {
	public Animator animator;

	void OnCollisionEnter(Collision collision) {
		if (collision.gameObject.name == "BasketBall1" ||
		    collision.gameObject.name == "BasketBall2" ||
		    collision.gameObject.name == "BasketBall3") {
			AudioManager.Instance.PlaySFX("Audio/MiniGameBasketBaller/BasketballBounce" + Random.Range(1, 4).ToString());
			animator.SetTrigger("Hit");
		}
	}
}
