using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controller of a popup that can buy game packs
/// </summary>
public class IAPPopup : MonoBehaviour, IAndroidBackButtonHandler
{
	public IAPPackage packageToBuy;
	public BuyGamePackButton buyButton;
	public GameObject noStoreConnectionPopup;

	/// <summary>
	/// Runs every time the popup is shown. WakeUp recreates the manager only after a failed init,
	/// and Init then picks up the store's current state.
	/// </summary>
	private void OnEnable()
	{
        //We need to make sure the IAPManager is awake and has initialized the store provider.
        //This could already be initialized, but on iOS it seems to be necessary to check
        //before opening up a popup every time. This way the popup can react to the result that
        //the store controller initialization returns (if it was successfull, or du to failure)
        IAPManager.Instance.WakeUp();

        //Prepare the buy button with its product data.
        buyButton.Init(packageToBuy, this);

        AndroidBackButtonListener.NotifyMe(this);
    }

	public void HandleAndroidBackButton()
	{	
		// Hides the grandparent, the same object the buy button closes after a reply.
		transform.parent.parent.gameObject.SetActive(false);
	}

    private void OnDisable()
    {
        AndroidBackButtonListener.RemoveMe(this);
        // Resets the button's wait flag and subscriptions so the next opening starts fresh.
        buyButton.OnDisabledParentWindow();
    }
}
