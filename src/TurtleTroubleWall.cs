/*
 * Stops the object tagged TurtleTroubleRabbit from passing through this trigger wall. On entry it
 * tells TurtleTroubleRabbit.instance and stores the rabbit's collider. While the rabbit stays,
 * Update pushes it out along x on whichever side its transform is; exit clears the collider and
 * stops the push.
 */
using UnityEngine;

public class TurtleTroubleWall : MonoBehaviour {
    private BoxCollider2D mCollider;
    private Collider2D oCollider;
    private bool updateEnabled;

    private void Awake() {
        mCollider = GetComponent<BoxCollider2D>();
    }

    private void Update() {
        if (updateEnabled) {
            // Wall left of the rabbit: compares the wall's right edge with the rabbit's left edge.
            // Example: 2.0 against 1.7 moves the rabbit +0.3.
            if (transform.position.x < oCollider.transform.position.x) {
                float mPos = mCollider.bounds.center.x + mCollider.bounds.extents.x;
                float oPos = oCollider.bounds.center.x - oCollider.bounds.extents.x;
                if (mPos > oPos) {
                    oCollider.transform.position = new Vector3(oCollider.transform.position.x + mPos - oPos, oCollider.transform.position.y, oCollider.transform.position.z);
                }
            } else {
                // Wall right of the rabbit: compares the wall's left edge with the rabbit's right
                // edge. Example: 0 against 0.4 moves the rabbit −0.4.
                float mPos = mCollider.bounds.center.x - mCollider.bounds.extents.x;
                float oPos = oCollider.bounds.center.x + oCollider.bounds.extents.x;
                if (mPos < oPos) {
                    oCollider.transform.position = new Vector3(oCollider.transform.position.x + mPos - oPos, oCollider.transform.position.y, oCollider.transform.position.z);
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if (other.gameObject.CompareTag("TurtleTroubleRabbit")) {
            TurtleTroubleRabbit.instance.WallCollision();
            oCollider = other;
            updateEnabled = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other) {
        if (other.gameObject.CompareTag("TurtleTroubleRabbit")) {
            oCollider = null;
            updateEnabled = false;
        }
    }
}
