using UnityEngine;

/// <summary>
/// Controller for a button that reveals a buy popup
/// </summary>
public class OpenBuyWindowButton : MonoBehaviour
{
    private void OnEnable()
    {
        // Builds without IAP count as owning the package, so the button hides.
        bool hasIAP = true;
        if (IAPManager.AppContainsIAP())
        {
            hasIAP = PlayerMemory.HasIAPPackage(IAPPackage.Package1);
        }
        
        if (hasIAP)
        {
            gameObject.SetActive(false);
        }
        else
        {
            IAPManager.purchaseAttemptCompleteEvent += OnPurchaseAttemptComplete;
        }
    }

    /// <summary>
    /// Event for when a purchase attempt is complete
    /// </summary>
    public void OnPurchaseAttemptComplete(bool success, IAPPackage purchasedPackage)
    {
        // A successful purchase of any package hides the button.
        if (success)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        // Pairs with the subscription in OnEnable so that re-enabling never adds a second handler.
        IAPManager.purchaseAttemptCompleteEvent -= OnPurchaseAttemptComplete;
    }

    private void OnDestroy()
    {
        IAPManager.purchaseAttemptCompleteEvent -= OnPurchaseAttemptComplete;
    }
}
