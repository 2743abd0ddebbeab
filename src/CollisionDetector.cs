using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Generic collision detector that informs its subscribers of a collision
/// </summary>
public class CollisionDetector : MonoBehaviour {

    public delegate void OnDetectedCollision(Collision collision, CollisionDetector detector); // This delegate is for the floor rush game play loop routine
    public event OnDetectedCollision detectedCollisionEvent; // the event to inform the floorRush that a collision with an object has occured

    private List<Collider> ignoredCollidersList; // reference the colliders on the body parts registered to be ignored

    /// <summary>
    /// carrys the collection of colliders to ignore
    /// </summary>
    /// <param name="ignoredColliders"></param>
    public void SetIgnoredColliders(Collider[] ignoredColliders) {
        if (ignoredCollidersList == null) {
            ignoredCollidersList = new List<Collider>();
        }
        // Appends rather than replaces, so repeated calls accumulate colliders and duplicates stay
        // in the list. A null array makes AddRange throw.
        ignoredCollidersList.AddRange(ignoredColliders);
    }

    /// <summary>
    /// callback for collision registration
    /// </summary>
    /// <param name="collision"></param>
    void OnCollisionEnter(Collision collision) {
        // Nothing is raised when no one has subscribed, and ignored colliders are filtered out
        // before subscribers see them.
        if (detectedCollisionEvent != null && !IsIgnoredCollider(collision.collider)) {
            detectedCollisionEvent(collision, this);
        }
    }

    /// <summary>
    /// Check the collision is an ignored object
    /// </summary>
    /// <param name="collider"></param>
    /// <returns></returns>
    private bool IsIgnoredCollider(Collider collider) {
        // A detector that never received an ignore list ignores nothing.
        if (ignoredCollidersList != null) {
            for (int i = 0; i < ignoredCollidersList.Count; i++) {
                // Matches by reference through Unity's == on Collider.
                if (ignoredCollidersList[i] == collider) {
                    return true;
                }
            }
        }

        return false;
    }
}
