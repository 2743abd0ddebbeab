using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the click colliders of the avatars so that they can be switched off together while the
/// store is open, and on again when it closes.
/// </summary>
public class InputRaycastColliderManager : MonoBehaviour {

    public static InputRaycastColliderManager instance = null;

    private List<BoxCollider2D> boxColliders = new List<BoxCollider2D>();

    void Awake () {
        instance = this;
    }

    public void AddBoxCollider2D (BoxCollider2D boxCollider) {
        if (!boxColliders.Contains(boxCollider)) {
            boxColliders.Add(boxCollider);
        }
    }

    public void RemoveBoxCollider2D (BoxCollider2D boxCollider) {
        boxColliders.Remove(boxCollider);
    }

    public void DisableRaycastersColliders () {
        SetCollidersEnabled(false);
    }

    public void EnableRaycastersColliders () {
        SetCollidersEnabled(true);
    }

    private void SetCollidersEnabled (bool isEnabled) {
        for (int i = 0; i < boxColliders.Count; i++) {
            if (boxColliders[i] != null) {
                boxColliders[i].enabled = isEnabled;
            }
        }
    }

    void OnDestroy () {
        if (instance == this) {
            instance = null;
        }
    }

}
