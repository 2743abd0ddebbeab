/*
 * Builds and runs the store menu. The first Init caches the canvas sorting layer, orders the tab
 * panels, creates a tile for each listable store entry under the panel for its item type, and
 * opens openOnTab. Later calls only refresh the ticket texts. Tiles are spawned from Resources
 * templates chosen by item type. The buy popup reuses CreateIcon with its own sorting layer.
 * Player data is saved whenever the menu is disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class StoreMenuManager : MonoBehaviour
{
    #region VARIABLES

    /// <summary>
    /// Static so it can be set before the menu opens. Only the first Init reads it.
    /// </summary>
    public static MenuTab openOnTab = MenuTab.HeadItems;

    #region INSPECTOR_VARIABLES

    public Transform headContentParent;
    public Transform bodyContentParent;
    public Transform accessoryContentParent;
    public Transform tauntsContentParent;

    public GameObject headMenu;
    public GameObject bodyMenu;
    public GameObject accessoryMenu;
    public GameObject tauntsMenu;
    /// <summary>
    /// SelectTab shows the panel whose index equals the MenuTab value: taunts are index 0, head 1,
    /// body 2 and accessory 3.
    /// </summary>
    private GameObject[] tabs;
    public GameObject[] tauntsTabs;

    public Transform shopCanvasTransform;

    public List<Text> ticketTexts;

    #endregion

    StoreTabManager tabManager;

    SortingLayer sortingLayer;

    List<StoreIcon> itemIcons;

    bool initialized;

    /// <summary>
    /// Indexed by (int)GetItemType(), so the order must match the AvatarItemType numbering. Entry 0
    /// is empty.
    /// </summary>
    readonly string[] avatarItemResourcePaths =
        new string[]
        {
            string.Empty,
            "ShopItemTemplates/FaceItemLower",
            "ShopItemTemplates/FaceItemUpper",
            "ShopItemTemplates/FacePaint",
            "ShopItemTemplates/Hair",
            "ShopItemTemplates/HandItem",
            "ShopItemTemplates/Hat",
            "ShopItemTemplates/Legs",
            "ShopItemTemplates/NeckItem",
            "ShopItemTemplates/Shoes",
            "ShopItemTemplates/Skin",
            "ShopItemTemplates/UpperBody",
            "ShopItemTemplates/Taunt"
        };

    #endregion

    #region UNITY_BUILT_IN_METHODS

    void Start()
	{
		Init();
	}

    #endregion

    #region PUBLIC_CLASS_METHODS

    public void Init()
    {
        // Population happens only once, even though Init is public and also called from Start.
        if (!initialized)
        {
            sortingLayer = SortHelper.GetSortingLayer(shopCanvasTransform);

            tabs = new GameObject[] { tauntsMenu, headMenu, bodyMenu, accessoryMenu };

            tabManager = GetComponent<StoreTabManager>();
		
            itemIcons = new List<StoreIcon>();

            PopulateStore();

            SelectTab(openOnTab);

            initialized = true;
        }

        // Runs on every call, so reopening the menu shows the current balance.
        SetTicketText();
    }

    /// <summary>
    /// During avatar creation, paid tiles that aren't owned and the taunt tabs are hidden.
    /// Otherwise they are shown again.
    /// </summary>
    public void SetAvatarCreationRestrictions(bool isAvatarCreation)
    {
        if (isAvatarCreation)
        {
            EnablePaidItems(false);
            EnableTauntsTab(false);
        }
        else
        {
            EnablePaidItems(true);
            EnableTauntsTab(true);
        }
    }

    public void SelectTab(int tab)
    {
        // Casts the int to MenuTab, so 2 selects the panel at index 2.
        SelectTab((MenuTab)tab);
    }

    public void SelectTab(MenuTab tab)
    {
        Debug.Log("selected tab " + tab.ToString());
        // Highlights the tab buttons first, then shows only the matching panel.
        tabManager.SelectTab(tab);
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i].SetActive(i == (int)tab);
        }
    }

    public void ShowHeadItems()
    {
        headMenu.SetActive(true);
        bodyMenu.SetActive(false);
        accessoryMenu.SetActive(false);
        tauntsMenu.SetActive(false);
    }

    public void ShowBodyItems()
    {
        headMenu.SetActive(false);
        bodyMenu.SetActive(true);
        accessoryMenu.SetActive(false);
        tauntsMenu.SetActive(false);
    }

    public void ShowAccessoryItems()
    {
        headMenu.SetActive(false);
        bodyMenu.SetActive(false);
        accessoryMenu.SetActive(true);
        tauntsMenu.SetActive(false);
    }

    public void ShowTauntItems()
    {
        headMenu.SetActive(false);
        bodyMenu.SetActive(false);
        accessoryMenu.SetActive(false);
        tauntsMenu.SetActive(true);
    }

    public void SetTicketText()
    {
        foreach (Text text in ticketTexts)
        {
            text.text = PlayerMemory.Tickets.ToString();
        }
    }

    #endregion

    #region PRIVATE_CLASS_METHODS

    void PopulateStore()
    {
        var allStoreEntrys = StoreManager.Instance.AllStoreEntrys;

        // The shared map is created if missing and cleared, so ids left from an earlier population
        // don't make tile registration throw.
        if(StoreIcon.equippedIcons == null)
        {
            StoreIcon.equippedIcons = new Dictionary<long, StoreIcon>();
        }

        StoreIcon.equippedIcons.Clear();

        StoreIcon icon = null;

        for (int i = 0; i < allStoreEntrys.Length; i++)
        {
            // Only Production entries are listed, plus UnderDevelopment entries in debug builds.
            if (allStoreEntrys[i].status == StoreEntry.ItemStoreStatus.Production ||
                (Debug.isDebugBuild && allStoreEntrys[i].status == StoreEntry.ItemStoreStatus.UnderDevelopment))
            {
                // Item type decides the panel. Head holds lower face items, hair and skin; body
                // holds legs, shoes and upper body; accessories hold the rest, except taunts.
                switch (allStoreEntrys[i].item.GetItemType())
                {
                    case AvatarItem.AvatarItemType.FaceItemLower:
                    case AvatarItem.AvatarItemType.Hair:
                    case AvatarItem.AvatarItemType.Skin:
                        icon = CreateIcon(allStoreEntrys[i], headContentParent);
                        break;
                    case AvatarItem.AvatarItemType.Legs:
                    case AvatarItem.AvatarItemType.Shoes:
                    case AvatarItem.AvatarItemType.UpperBody:
                        icon = CreateIcon(allStoreEntrys[i], bodyContentParent);
                        break;
                    case AvatarItem.AvatarItemType.FaceItemUpper:
                    case AvatarItem.AvatarItemType.FacePaint:
                    case AvatarItem.AvatarItemType.HandItem:
                    case AvatarItem.AvatarItemType.Hat:
                    case AvatarItem.AvatarItemType.NeckItem:
                        icon = CreateIcon(allStoreEntrys[i], accessoryContentParent);
                        break;
					case AvatarItem.AvatarItemType.Taunt:
						icon = CreateIcon(allStoreEntrys[i], tauntsContentParent);
                        break;
                    // NONE and any unlisted type produce no tile and only log a warning.
                    default:
                        icon = null;
                        Debug.LogWarning("There are AvatarItems in the StoreData that have no type!");
                        break;
                }

                if (icon != null)
                {
                    itemIcons.Add(icon);
                }
            }
        }
    }

    void EnablePaidItems(bool enable)
    {
        // Only tiles that are neither free nor owned are toggled; owned tiles stay visible.
        for (int i = 0; i < itemIcons.Count; i++)
        {
            if (!itemIcons[i].isFree && !itemIcons[i].isOwned)
            {
                 itemIcons[i].myGameObject.SetActive(enable);
            }
        }
    }

    void EnableTauntsTab(bool enable)
    {
        if (tauntsTabs != null)
        {
            for (int i = 0; i < tauntsTabs.Length; i++)
            {
                tauntsTabs[i].SetActive(enable);
            }
        }
    }

    /// <summary>
    /// Moves the first renderer that has a sprite so the sprite's center sits on its parent's
    /// origin. Example: a 100x100 px sprite at 100 pixels per unit with a bottom-center pivot gives
    /// pivot (0.5, 0) and center (0.5, 0.5), so it moves to (0, -0.5). Later renderers are not
    /// touched.
    /// </summary>
    void RepositionIcon(StoreIcon icon)
    {
        SpriteRenderer[] spriteRenderers = icon.spriteObject.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer spriteRenderer in spriteRenderers)
        {
            if (spriteRenderer.sprite != null)
            {
                // When the pivot is already central, the offset stays zero and x and y are still
                // reset to the origin.
                Vector2 positionOffset = Vector2.zero;
                Vector2 pivot = new Vector2(spriteRenderer.sprite.pivot.x / spriteRenderer.sprite.pixelsPerUnit, spriteRenderer.sprite.pivot.y / spriteRenderer.sprite.pixelsPerUnit);
                Vector2 center = new Vector2(spriteRenderer.sprite.bounds.size.x / 2f, spriteRenderer.sprite.bounds.size.y / 2f);

                if (pivot != center)
                {
                    positionOffset.x = pivot.x > center.x ? pivot.x - center.x : center.x - pivot.x;
                    positionOffset.y = pivot.y > center.y ? pivot.y - center.y : center.y - pivot.y;

                    positionOffset.x = pivot.x - center.x;
                    positionOffset.y = pivot.y - center.y;
                }

                // Keeps the template's z so the draw order along depth is unchanged.
                spriteRenderer.gameObject.transform.localPosition = new Vector3(positionOffset.x, positionOffset.y, spriteRenderer.gameObject.transform.localPosition.z);
                return;
            }
        }
    }

    public StoreIcon CreateIcon(StoreEntry entry, Transform parent)
    {
        return CreateIcon(entry, parent, sortingLayer);
    }

    public StoreIcon CreateIcon(StoreEntry entry, Transform parent, SortingLayer transformSortingLayer)
    {
        StoreIcon icon;

        //special case where an icon is an overriden item(currently, a normal eyes item being overriden to specric "looking left" icon
        if (entry.item is AvatarItem && (entry.item as AvatarItem).overrideIcon != null)
        {
            // Every item with an override icon uses one shared template.
            icon = Instantiate(Resources.Load<StoreIcon>("ShopItemTemplates/OverrideIcon"));
        }
        else
        {
            icon = Instantiate(Resources.Load<StoreIcon>(avatarItemResourcePaths[(int)entry.item.GetItemType()]));
        }

        // Passing false keeps the template's local transform values under the new parent.
        icon.myTransform.SetParent(parent, false);

        icon.Init(entry, transformSortingLayer);

        // Repositioning applies only to avatar items flagged for it whose tile has a sprite
        // object.
        if (entry.item is AvatarItem && (entry.item as AvatarItem).repositionItem && icon.spriteObject != null)
        {
            RepositionIcon(icon);
        }

        return icon;
    }

    #endregion

    private void OnDisable()
    {
        // Saves on every disable, including when the store is closed.
        PlayerMemory.SavePlayerData();
    }
}
