/*
 * Opens the store when an avatar is clicked and keeps its BoxCollider2D registered with
 * InputRaycastColliderManager for as long as the object lives. In a networked game, only a click
 * on the local player's own avatar opens the store, while a click on another avatar only logs a
 * message. Init must have set the avatar before a networked click, because the handler reads
 * avatar.netId.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AvatarOnClickHandler : MonoBehaviour, IPointerClickHandler {
    private Avatar avatar;
    private BoxCollider2D box2D;

    private void Awake() {
        box2D = gameObject.GetComponent<BoxCollider2D>();
        // The collider is registered only when both the manager and the collider exist. OnDestroy
        // removes it under the same condition.
        if (InputRaycastColliderManager.instance && box2D) {
            InputRaycastColliderManager.instance.AddBoxCollider2D(box2D);
        }
    }

    public void Init(Avatar a) {
        avatar = a;
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (GameManager.IsNetworkedGame()) {
            if (avatar.netId.Equals(LocalPlayer.PlayerInstance.Avatar.netId)) {
                // The store is shown only when its object is not already active in the hierarchy,
                // and right after that the manager's raycasters and colliders are disabled.
                if (!Store.instance.storeObj.activeInHierarchy) {
                    Store.instance.Show();
                    if (InputRaycastColliderManager.instance) {
                        InputRaycastColliderManager.instance.DisableRaycastersColliders();
                    }
                }
            } else {
                Debug.Log("TODO: implement invite friend");
            }
        } else {
            if (!Store.instance.storeObj.activeInHierarchy) {
                Store.instance.Show();
                if (InputRaycastColliderManager.instance) {
                    InputRaycastColliderManager.instance.DisableRaycastersColliders();
                }
            }
        }
    }

    private void OnDestroy() {
        if (InputRaycastColliderManager.instance && box2D) {
            InputRaycastColliderManager.instance.RemoveBoxCollider2D(box2D);
        }
    }
}
