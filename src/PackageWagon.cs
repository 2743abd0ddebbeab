/*
 * For the local player, hides the wagon's first child while the package is unowned and shows it
 * after a successful purchase. The purchase event is added on enable and removed on disable and
 * destroy. Disabling re-shows the child.
 */
using UnityEngine;

public class PackageWagon : MonoBehaviour {
    public IAPPackage gamePackage;
    public bool isLocalPlayersWagon = true;

    void OnEnable() {
        if(isLocalPlayersWagon && !PlayerMemory.HasIAPPackage(gamePackage)) {
            ShowWagon(false);
            IAPManager.purchaseAttemptCompleteEvent += OnPurchaseComplete;
        }
    }

    void OnDisable() {
        if(isLocalPlayersWagon) {
            IAPManager.purchaseAttemptCompleteEvent -= OnPurchaseComplete;
            transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    public void OnPurchaseComplete(bool success, IAPPackage purchasedPackage) {
        if(success) {
            ShowWagon(true);
        }
    }

    public void ShowWagon(bool show) {
        transform.GetChild(0).gameObject.SetActive(show);
    }

    void OnDestroy() {
        IAPManager.purchaseAttemptCompleteEvent -= OnPurchaseComplete;
    }
}
