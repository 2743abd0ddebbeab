/*
 * Confirmation popup for buying a store item with tickets. Pop fills it from an entry and the tile
 * that was pressed, shows a non-clickable copy of that tile, and shows the active or inactive buy
 * button depending on the ticket balance. Purchase checks the balance again, deducts the price,
 * marks the item owned and saves, then updates the pressed tile and hides itself. The preview copy
 * is destroyed whenever the popup is re-popped or disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreBuyPopup : MonoBehaviour
{
    public Text priceText;

    public Transform spriteTransform;
    public GameObject buttonActive;
    public GameObject buttonInactive;

    private GameObject spriteObject;

    private StoreEntry storeEntry;
    private StoreIcon storeIcon;

    public StoreMenuManager storeMenuManager;

    private SortingLayer sortingLayer;

    private void Awake()
    {
        // Cached once so that preview icons render on this popup's sorting layer.
        sortingLayer = SortHelper.GetSortingLayer(transform);
    }

    private void OnDisable()
    {
        Destroy(spriteObject);
    }

    public void Pop(StoreEntry entry, StoreIcon icon)
    {
        Destroy(spriteObject);
        storeEntry = entry;
        storeIcon = icon;
        priceText.text = entry.price.ToString();
        gameObject.SetActive(true);

        // The preview is a fresh icon under spriteTransform. Hiding its not-owned overlay and
        // disabling its Button make it a picture rather than a second buy control.
        StoreIcon spriteIcon = storeMenuManager.CreateIcon(storeEntry, spriteTransform, sortingLayer);
        spriteIcon.notOwnedUI.SetActive(false);
        spriteObject = spriteIcon.gameObject;
        spriteObject.GetComponent<Button>().interactable = false;
        spriteObject.transform.position = spriteTransform.position;

        // A balance equal to the price counts as enough, so 50 tickets for a price of 50 shows the
        // active button.
        bool hasEnoughTickets = PlayerMemory.Tickets >= storeEntry.price;

        if (!hasEnoughTickets)
        {
            buttonInactive.SetActive(true);
            buttonActive.SetActive(false);
        }
        else
        {
            buttonActive.SetActive(true);
            buttonInactive.SetActive(false);
        }
    }

    public void Purchase()
    {
        // If the balance falls short at press time, nothing is charged and the popup stays open.
        bool hasEnoughTickets = PlayerMemory.Tickets >= storeEntry.price;

        if (hasEnoughTickets)
        {
            ButtonClickSound.PlayBuyButtonSfx();

            PlayerMemory.Tickets -= storeEntry.price;
            // Keeps the stored ticket count from going below zero.
            PlayerMemory.Tickets = Mathf.Max(PlayerMemory.Tickets, 0);
            PlayerMemory.Inventory.SetItemAsOwned(storeEntry.id);
            PlayerMemory.SavePlayerData();

            storeMenuManager.SetTicketText();

            // Avatar items are equipped at once, after the tile of any equipped item of the same
            // type is reset. Other items only switch the tile to its owned look.
            AvatarItem avatarItem = storeEntry.item as AvatarItem;
            if (avatarItem != null)
            {
                storeIcon.UpdateAnyEquippedIconsOfSameAvatarItemType(avatarItem.type, storeEntry.id);
                storeIcon.Equip(storeEntry);
            }
            else
            {
                storeIcon.ownedUI.SetActive(true);
                storeIcon.notOwnedUI.SetActive(false);
            }

            AnimalAnalytics.OnPurchadedStoreItem(storeEntry.item.name, storeEntry.price);

            gameObject.SetActive(false);
		}
    }
}
