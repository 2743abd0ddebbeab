using UnityEngine;
using UnityEngine.Purchasing;
using System;

/// <summary>
/// Singleton that handles IAPs
/// </summary>
public class IAPManager : IStoreListener
{
    /// <summary>
    /// Event for when a purchase attempt is completed
    /// </summary>
    public delegate void OnPurchaseAttemptComplete(bool result, IAPPackage purchasedPackage);
    public static event OnPurchaseAttemptComplete purchaseAttemptCompleteEvent;

    /// <summary>
    /// Event for when a restore attempt is completed
    /// </summary>
    public delegate void OnRestoreAttemptComplete(bool result);
    public static event OnRestoreAttemptComplete restoreAttemptCompleteEvent;

    private static IAPManager instance;

    private IStoreController controller;
    private IExtensionProvider extensions;

    private bool isInitialized;
    private bool initHasFailed;

    /// <summary>
    /// Gets the product id for a specified IAP
    /// </summary>
    /// <returns>A string with the id of the iap</returns>
    /// <param name="iap">The IAP you want the product id for</param>
    public string GetProductId(IAPPackage iap)
    {
        switch (iap)
        {
            case IAPPackage.Package1:
                return "se.zenvotia.animalfunpark.gamepack1";
        }
        
        return string.Empty;
    }

    /// <summary>
    /// Get IAP IDs for specified app store
    /// </summary>
    /// <returns>IDS for the purchase of a specific IAP, with provided platform using key:value pair</returns>
    /// <param name="iap">The IAP you want IDs for</param>
    private IDs GetAlternateIDs(IAPPackage iap)
    {
        switch (iap)
        {
            case IAPPackage.Package1:
            
                IDs amazonIDs = new IDs();
                amazonIDs.Add(
                    "se.zenvotia.animalfunpark.amazon.gamepack1", "AmazonApps");

                return amazonIDs;
        }

        return null;
    }

    /// <summary>
    /// Adds all the products to the product catalog
    /// </summary>
    private void AddProducts(ConfigurationBuilder builder)
    {
        IAPPackage[] iaps = (IAPPackage[])Enum.GetValues(typeof(IAPPackage));
        for (int i = 0; i < iaps.Length; i++)
        {
            string productID = GetProductId(iaps[i]);
            
            if (!string.IsNullOrEmpty(productID))
            {
                IDs ids = GetAlternateIDs(iaps[i]);

                if (ids == null)
                {
                    builder.AddProduct(productID, ProductType.NonConsumable);
                }
                else
                {
                    builder.AddProduct(productID, ProductType.NonConsumable, ids);
                }
            }
        }
    }

    /// <summary>
    /// Gets a value for whether the app contains IAP objects or not
    /// </summary>
    public static bool AppContainsIAP()
    {
        #if UNITY_ANDROID && AMAZON
        return false;
        #else
        return true;
        #endif
    }

    /// <summary>
    /// Gets the singleton instance
    /// </summary>
    public static IAPManager Instance
    {
        get 
        {
            if (instance == null)
            {
                instance = new IAPManager();
            }

            return instance;
        }
    }

    private IAPManager()
    {
        // If we haven't set up the Unity Purchasing reference
        isInitialized = false;
        if (AppContainsIAP())
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            //Add products to purchase
            AddProducts(builder);

            UnityPurchasing.Initialize(this, builder);
        }
    }

    #region IStoreListener methods

    /// <summary>
    /// Event for when the store controller has been successfully loaded
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;

        // Register a callback for Ask to Buy products using Apple's StoreKit API.
        // It is invoked once for each Ask to Buy product that is now purchased and awaiting confirmation.
        // Such as when it receives approval from a parent using Family Sharing.
        extensions.GetExtension<IAppleExtensions>().RegisterPurchaseDeferredListener(
			product => {
				// Display UI informing the user the purchase is pending.
				// Unlock content when notified a pending purchase has completed successfully.
				Debug.Log("Asked to buy " + product.definition.id);
				SendPurchaseAttemptCompleteEvent(false, product);
			});

        isInitialized = true;
        Debug.Log("___ IAPManager initialized! ___");
    }

    /// <summary>
    /// Event for when the store controller has failed to load
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        isInitialized = false;
        initHasFailed = true;
        Debug.LogWarning("IAPManager initialization failed: " + error.ToString());
    }

    /// <summary>
    /// Attempts to restore previously bought items
    /// </summary>
    public void RestoreTransactions()
    {
        if (isInitialized)
        {
            extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) =>
            {
                if (restoreAttemptCompleteEvent != null)
                {
                    restoreAttemptCompleteEvent(result);
                }
            });
        }
    }

    /// <summary>
    /// Attempts to purchase an IAP
    /// </summary>
    /// <param name="iap">The IAP to attempt to purchase</param>
    public void Purchase(IAPPackage iap)
    {
        Product product = controller.products.WithID(GetProductId(iap));
        
        if (product != null && product.availableToPurchase)
        {
            Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
            controller.InitiatePurchase(product);
        } 
        else
        {
            Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
        }
    }

    /// <summary>
    /// Handles a completed purchase from the store
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent) 
    {
        Debug.Log("PurchaseProcessingResult event received! " + purchaseEvent.purchasedProduct.definition.id);

        SendPurchaseAttemptCompleteEvent(true, purchaseEvent.purchasedProduct);

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Event for when a purchase fails
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) 
    {
        SendPurchaseAttemptCompleteEvent(false, product);
    }

    /// <summary>
    /// Sends purchase attempt event so all subscribing items can know wether a purchase succeeded or not.
    /// </summary>
    /// <param name="success">Whether or not the purchase succeeded</param>
    /// <param name="product">The product that the purchase attempt is tied to</param>
    private void SendPurchaseAttemptCompleteEvent(bool success, Product product)
    {
        IAPPackage[] iaps = (IAPPackage[])Enum.GetValues(typeof(IAPPackage));
        for (int i = 0; i < iaps.Length; i++)
        {
            if (GetProductId(iaps[i]) == product.definition.id)
            {
                Debug.Log("Unlocking package in player memory " + success);
                IAPPackage bought = iaps[i];
                if (success)
                {
                    PlayerMemory.SetIAPPackageOwned(bought);

					//Update owned game packs on server for multiplayer games
					if (GameManager.IsNetworkedGame())
					{
						LocalPlayer.PlayerInstance.CallCmdUpdatePlayerOwnedPackages(bought);
					}
                }

                if (purchaseAttemptCompleteEvent != null)
                {
                    purchaseAttemptCompleteEvent(success, bought);
                }

                break;
            }
        }
    }

    #endregion

    /// <summary>
    /// Gets the localized string for the price of a package. If not able to get localized string, return empty string.
    /// </summary>
    public string GetPriceTag(IAPPackage package)
    {
        //If the controller is not loaded, we cant fetch anything from it...
        string price = string.Empty;

        if (isInitialized) {
            Product product = controller.products.WithID(GetProductId(package));
            if (product != null) {
                price = product.metadata.localizedPriceString;
            }
        }

        return price;
    }

    /// <summary>
    /// Gets a value for whether or not the user can restore a specified IAP package
    /// </summary>
    public bool CanRestoreIAPPackage(IAPPackage package)
    {
        return false;
    }

    /// <summary>
    /// Recreates the manager if the store initialization has failed
    /// </summary>
    public void WakeUp()
    {
        Debug.Log("IAPManager: I'm awake!");

        if (initHasFailed)
        {
            instance = new IAPManager();
        }   
    }

    public static bool IsInitialized
    {
        get
        {
            if (instance == null)
            {
                return false;
            }

            return instance.isInitialized;
        }
    }

    public static bool InitHasFailed
    {
        get
        {
            if (instance == null)
            {
                return false;
            }
            
            return instance.initHasFailed;
        }
    }

    /// <summary>
    /// Recreates the manager, initializing the store again
    /// </summary>
    public void ReInitialize()
    {
        instance = new IAPManager();
    }
}
