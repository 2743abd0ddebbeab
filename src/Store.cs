/*
 * Opens and closes the store window. Show opens it for normal shopping, with the top bar and close
 * panel, and registers for the Android back button. ShowAvatarCreation opens it restricted to the
 * head items tab, with no top bar and no close panel. Hide only plays the hide animation;
 * OnStoreHidden, reached through StoreAnimCloseTrigger, deactivates the window and re-enables
 * input raycasters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Store : MonoBehaviour, IAndroidBackButtonHandler
{
    public static Store instance;
    public GameObject storeObj;
    public StoreBuyPopup buyPopup;
    public Animator storeAnim;
    public AvatarClickNotification avatarClickNotification;
    public bool showTopBar;
    public GameObject topBar;

    public StoreMenuManager storeMenuManager;
    public GameObject closePanel;
    // Use this for initialization
    void Awake()
    {
        instance = this;
    }

    public static Store Instance
    {
        get { return instance; }
    }

    public void Show()
    {
        showTopBar = true;
        // Clear restrictions (enable all)
        closePanel.SetActive(true);
        Show(false);


        if (avatarClickNotification != null)
        {
            avatarClickNotification.ClickAvatar();

        }

        AndroidBackButtonListener.NotifyMe(this);
    }

    public void ShowAvatarCreation()
    {
        showTopBar = false;
        // Set head item restrictions (clothes only)
        closePanel.SetActive(false);
        Show(true, MenuTab.HeadItems);
    }

    public void Show(bool avatarCreation, MenuTab startTab = MenuTab.NONE)
    {
        storeMenuManager.SetAvatarCreationRestrictions(avatarCreation);

        // Activation and the show animation happen only when the window is closed, so repeated
        // calls just update the restrictions and the tab.
        if (!storeObj.activeInHierarchy)
        {
            storeObj.SetActive(true);
            if (showTopBar)
            {
                this.topBar.SetActive(true);
            }
            StartCoroutine(StartShowAnim());
        }

        // Do this after root is show to give enough time for all objects to be initialized (min one frame).
        if (startTab != MenuTab.NONE)
        {
            this.storeMenuManager.SelectTab(startTab);
        }

    }

    private IEnumerator StartShowAnim()
    {

        // Waits until the animator is initialized and enabled, which can take frames after
        // SetActive.
        while (!storeAnim.isInitialized || !storeAnim.isActiveAndEnabled)
        {
            yield return null;
        }

        storeAnim.Play("ShopWindowShow");
    }

    public void Hide()
    {
        // Unregisters from the back button even if the window is already hidden.
        AndroidBackButtonListener.RemoveMe(this);

        if (storeObj.activeInHierarchy)
        {
            storeAnim.Play("ShopWindowHide");
        }
    }

    public void OnStoreHidden()
    {
        // Reads showTopBar as set by the last Show call, so the avatar-creation path leaves the
        // bar untouched.
        if (showTopBar)
        {
            this.topBar.SetActive(false);
        }

        if (InputRaycastColliderManager.instance)
        {
            InputRaycastColliderManager.instance.EnableRaycastersColliders();
        }

        storeObj.SetActive(false);
    }

    public void HandleAndroidBackButton()
    {
        Hide();
    }
}
