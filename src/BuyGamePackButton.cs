using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls button that can purchase game packs
/// </summary>
public class BuyGamePackButton : MonoBehaviour
{
    public Button restoreButton;

    private IAPPackage packageToBuy;
    private IAPPopup window;

    private Button button;
    private Text buttonText;
    
    private bool waitingForStoreReply;

    private bool buyFunctionalityInitialized;
    private bool isInitialized;

    /// <summary>
    /// Initializes with IAP package data
    /// </summary>
    /// <param name="package">The IAP package this button can purchase</param>
    /// <param name="parentPopup">The window this button is in</param>
    public void Init(IAPPackage package, IAPPopup parentPopup)
    {
        // Component lookups, package and window are captured only on the first call, so a later
        // Init with a different package keeps the first one.
        if (!isInitialized)
        {
            button = GetComponent<Button>();
            buttonText = GetComponentInChildren<Text>();
            packageToBuy = package;
            window = parentPopup;
        
            isInitialized = true;
        }

        // OnDisabledParentWindow clears this flag, so listeners and price text are rebuilt each
        // time the popup opens again.
        if (!buyFunctionalityInitialized)
        {

            if (IAPManager.IsInitialized)
            {
                SetupBuyFunctionality();
            }
            else
            {
                StartCoroutine(WaitForStoreInit());
            }
        }
    }

    /// <summary>
    /// Until the store is ready, both buttons only open the no-connection popup, and the label
    /// shows the unlock text because no price can be fetched yet.
    /// </summary>
    private System.Collections.IEnumerator WaitForStoreInit()
    {
        button.onClick.RemoveAllListeners();
        buttonText.text = Localization.Instance.Localize(LocalizationKeys.UnlockButton);
        button.onClick.AddListener(ShowNoStoreConnectionPopup);

        if (restoreButton != null)
        {
            restoreButton.onClick.RemoveAllListeners();
            restoreButton.onClick.AddListener(ShowNoStoreConnectionPopup);
        }

        // Polls once per frame with no limit; it stops only when the store initializes or the
        // coroutine is stopped by disabling or destroying this object.
        while (!IAPManager.IsInitialized)
        {
            yield return null;
        }

        if (IAPManager.IsInitialized)
        {
            SetupBuyFunctionality();
        }

        Debug.Log("Ended wait for store init. Did store init? " + IAPManager.IsInitialized);
    }

    private void SetupBuyFunctionality()
    {
        // Removing all listeners first drops the no-connection handler and keeps repeated setup
        // from stacking duplicate handlers.
        button.onClick.RemoveAllListeners();
        if (restoreButton != null)
        {
            restoreButton.onClick.RemoveAllListeners();
        }

        buttonText.text = IAPManager.Instance.GetPriceTag(packageToBuy);
        button.onClick.AddListener(TryBuyPackage);

        if (restoreButton != null)
        {
            restoreButton.onClick.AddListener(TryRestorePackage);
        }

        buyFunctionalityInitialized = true;
    }

    /// <summary>
    /// Shows popup for when the player is not connected to the internet
    /// </summary>
    public void ShowNoStoreConnectionPopup()
    {
        window.noStoreConnectionPopup.SetActive(true);
    }

    /// <summary>
    /// Attempts to buy the package
    /// </summary>
    public void TryBuyPackage()
    {
        // The wait flag blocks a second purchase until a reply arrives; the handler is subscribed
        // per attempt and removes itself when the reply comes.
        if (IAPManager.IsInitialized && !waitingForStoreReply)
        {
            waitingForStoreReply = true;
            IAPManager.purchaseAttemptCompleteEvent += HandlePurchaseAttemptCompleteEvent;
            IAPManager.Instance.Purchase(packageToBuy);
        }
    }

    /// <summary>
    /// Attempts to restore a previously bought package
    /// </summary>
    public void TryRestorePackage()
    {
        if (IAPManager.IsInitialized && !waitingForStoreReply && IAPManager.Instance.CanRestoreIAPPackage(packageToBuy))
        {
            waitingForStoreReply = true;
            IAPManager.Instance.RestoreTransactions();
            IAPManager.restoreAttemptCompleteEvent += HandleRestoreAttemptCompleteEvent;
        }
    }

    /// <summary>
    /// Event for when a restore attempt is complete
    /// </summary>
    public void HandleRestoreAttemptCompleteEvent(bool result)
    {
        waitingForStoreReply = false;
        IAPManager.restoreAttemptCompleteEvent -= HandleRestoreAttemptCompleteEvent;

        if (GameSelectionUI.instance != null)
        {
            GameSelectionUI.instance.HideWagonSpashes();
        }
        else
        {
            window.transform.parent.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Event for when a purchase attempt is complete
    /// </summary>
    public void HandlePurchaseAttemptCompleteEvent(bool result, IAPPackage purchasedPackage)
    {
        // The event is static and fires for every package, so only replies for this button's
        // package clear the wait and close the window.
        if (purchasedPackage == packageToBuy)
        {
            waitingForStoreReply = false;
            IAPManager.purchaseAttemptCompleteEvent -= HandlePurchaseAttemptCompleteEvent;
            
            if (GameSelectionUI.instance != null)
            {
                GameSelectionUI.instance.HideWagonSpashes();
            }
            else
            {
                // Without a game selection UI, this hides the popup's grandparent, the same object
                // the Android back button hides.
                window.transform.parent.parent.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Clear values when the window is disabled
    /// </summary>
    public void OnDisabledParentWindow()
    {
        //We want this button to not be waiting for the store when it is opened up again.
        waitingForStoreReply = false;
        // Clearing this makes the next Init rebuild the buy listeners.
        buyFunctionalityInitialized = false;
        // Dropping the subscriptions means a reply arriving while the window is closed no longer
        // reaches this button.
        IAPManager.purchaseAttemptCompleteEvent -= HandlePurchaseAttemptCompleteEvent;
        IAPManager.restoreAttemptCompleteEvent -= HandleRestoreAttemptCompleteEvent;
    }

    private void OnDestroy()
    {
        // The static events would otherwise keep calling into this destroyed component.
        IAPManager.purchaseAttemptCompleteEvent -= HandlePurchaseAttemptCompleteEvent;
        IAPManager.restoreAttemptCompleteEvent -= HandleRestoreAttemptCompleteEvent;
    }
}
