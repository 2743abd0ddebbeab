/*
 * Ties the MiniGameWagonWindow children to one purchasable package. Awake gives each window a
 * reference back to this wagon. Start unlocks all windows if the app has no purchases or the
 * package is already owned; otherwise it waits for IAPManager's purchase event.
 */
using UnityEngine;

public class MiniGameWagon : MonoBehaviour {
    public IAPPackage gamePack;
    private MiniGameWagonWindow[] miniGameWindows;

    void Awake() {
        miniGameWindows = GetComponentsInChildren<MiniGameWagonWindow>();
        for (int i = 0; i < miniGameWindows.Length; i++) {
            miniGameWindows[i].wagon = this;
        }
    }

    void Start() {
        if (IAPManager.AppContainsIAP()) {
            if (PlayerMemory.HasIAPPackage(gamePack)) {
                UnlockWagon();
            } else {
                // Removed in OnDestroy; removing a handler that was never added does nothing.
                IAPManager.purchaseAttemptCompleteEvent += OnPurchaseAttemptComplete;
            }
        } else {
            UnlockWagon();
        }
    }

    /// <summary>
    /// Only a successful purchase of this wagon's own package unlocks it.
    /// </summary>
    public void OnPurchaseAttemptComplete(bool result, IAPPackage purchasedPackage) {
        if(result && purchasedPackage == gamePack) {
            Debug.Log("Purchased package: " + purchasedPackage.ToString() + "! Unlocking wagon...");
            UnlockWagon();
        }
    }

    public void UnlockWagon() {
        for (int i = 0; i < miniGameWindows.Length; i++) {
            miniGameWindows[i].Unlock();
        }
    }

    /// <summary>
    /// Numbers the windows in order and returns the next free index, so wagons can be chained.
    /// Example: start 4 with 3 windows gives 4, 5, 6 and returns 7.
    /// </summary>
    public int AssignIndexToWagons(int startIndex) {
        int nextIndex = startIndex;
        for (int i = 0; i < miniGameWindows.Length; i++) {
            miniGameWindows[i].menuIndex = nextIndex;
            nextIndex += 1;
        }
        return nextIndex;
    }

    void OnDestroy() {
        IAPManager.purchaseAttemptCompleteEvent -= OnPurchaseAttemptComplete;
    }
}
