using UnityEngine;

/// <summary>
/// Makes sure the IAP manager initializes the store controller on app start
/// </summary>
public class IAPManagerInitializer : MonoBehaviour
{
    private void Awake()
    {
        if (IAPManager.AppContainsIAP())
        {
            //By calling the getter for IAPManager instance, the constructor is called, which will attempt to set
            //up the Unity Purchasing store controller.
            IAPManager.Instance.WakeUp();
            StartCoroutine(RetryIAPInitRoutine());
        }
    }

    /// <summary>
    /// Attempts to retry initializing the IAP manager
    /// </summary>
    private System.Collections.IEnumerator RetryIAPInitRoutine()
    {
        // Allows up to three recreations after a failed init, checked once per frame; the loop
        // ends early once the store initializes.
        int tries = 3;
        while (!IAPManager.IsInitialized && tries > 0)
        {
            if (IAPManager.InitHasFailed)
            {
                IAPManager.Instance.WakeUp();
                tries--;
            }

            yield return null;
        }

        if (IAPManager.InitHasFailed)
        {
            Debug.Log("Failed to init IAPManager after many tries...");
        }
    }
}
