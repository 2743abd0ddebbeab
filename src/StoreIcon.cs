/*
 * Drives one item tile in the store. Init applies the sorting layer, sprites, materials and
 * recolor data from the entry's item, then shows one of three states: equipped, owned or not
 * owned. A press opens the buy popup for a locked item, plays a taunt, or toggles an avatar item
 * on or off. The static equippedIcons map links each equipped entry id to its tile, so equipping a
 * new item can reset the old tile of the same type. Entries are added with Dictionary.Add, which
 * throws if the id is already present.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreIcon : MonoBehaviour
{
    /// <summary>
    /// Id of the shown entry, used by isOwned and by PressedButton to look the entry up again.
    /// </summary>
    private long _storeEntryId;
    public Transform myTransform;
    public GameObject myGameObject;

    public GameObject ownedUI;
    public GameObject notOwnedUI;
    public GameObject equippedUI;

    public Text price;

    public AvatarShaderBuddyRecolorRGB avatarShaderBuddy;
    public SpriteRenderer[] spriteRenderers;
    public SpriteRenderer headRenderer;
    public Material recolorMaterial;
    public Material normalMaterial;

    public GameObject spriteObject;

    public bool isFree;

    /// <summary>
    /// One-element array reused to pass the override icon's recolorable flag to the shader helper,
    /// which takes one flag per renderer.
    /// </summary>
    bool[] _overrideIconRecolorableArray = new bool[1];

    /// <summary>
    /// Must exist before any Init runs. StoreMenuManager.PopulateStore creates and clears it.
    /// </summary>
    public static Dictionary<long, StoreIcon> equippedIcons;

    /// <summary>
    /// Asks the inventory on every read, so it reflects purchases without refreshing the tile.
    /// </summary>
    public bool isOwned
    {
        get { return PlayerMemory.Inventory.PlayerOwnsItem(_storeEntryId); }
    }

    public void Init(StoreEntry entry, SortingLayer sortingLayer)
    {
        _storeEntryId = entry.id;
        myGameObject = gameObject;
        // Applied first, to all non-null renderers and to the head renderer, before sprites are
        // set.
        SetSortingLayer(sortingLayer);

        if (entry.item.IsAvatarItem())
        {
            var avatarItem = entry.item as AvatarItem;
            // Avatar items of type NONE get no sprites, but still go through the appearance setup
            // below.
            if (avatarItem.type != AvatarItem.AvatarItemType.NONE)
            {
                // An override icon replaces the normal multi-part sprites with one sprite on the
                // first renderer.
                if (avatarItem.overrideIcon == null)
                {
                    //normal avatar sprites
                    SetMaterials(avatarItem);
                    SetSprites(avatarItem);
                    UpdateItemColors(avatarItem);
                }
                else
                {
                    //we are displaying an override icon, with override colors and materials
                    SetOverrideIconsMaterialAndSpriteAndColors(avatarItem);
                }
                
            }
        }
        else if (entry.item.IsTauntItem())
        {
            var tauntItem = entry.item as TauntItem;
            SetSimpleIcon(tauntItem.tauntIcon);
        }

        InitializeIconAppearance(entry);

        price.text = entry.price.ToString();
    }

    void InitializeIconAppearance(StoreEntry entry)
    {
        // Free rarity counts as owned here and in PressedButton.
        isFree = entry.rarity == StoreEntry.RarityType.Free;
        _storeEntryId = entry.id;

        // Equipped takes priority over the owned and not-owned looks, and registers this tile in
        // equippedIcons.
        if (PlayerMemory.Appearance.IsEquipped(entry))
        {
            equippedIcons.Add(entry.id, this);
            equippedUI.SetActive(true);
            notOwnedUI.SetActive(false);
            ownedUI.SetActive(false);
        }
        else
        {
            equippedUI.SetActive(false);
            if (isFree || isOwned)
            {
                ownedUI.SetActive(true);
                notOwnedUI.SetActive(false);
            }
            else
            {
                ownedUI.SetActive(false);
                notOwnedUI.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Used for simple store item icons, such as taunts, which do not have complex sprites
    /// </summary>
    void SetSimpleIcon(Sprite iconSprite)
    {
        if (spriteRenderers != null && spriteRenderers.Length > 0)
        {
            // Simple icons use only the first renderer.
            spriteRenderers[0].sprite = iconSprite;
        }
    }

    void SetSprites(AvatarItem item)
    {
        if (spriteRenderers != null)
        {
            for (int i = 0; i < spriteRenderers.Length; i++)
            {
                if ( spriteRenderers[i] != null)
                {
                    // Sprites are matched to renderers by index, so item.sprites needs at least as
                    // many elements as spriteRenderers.
                    spriteRenderers[i].sprite = item.sprites[i];
                }
            }
        }
    }

    void SetMaterials(AvatarItem item)
    {
        if (spriteRenderers != null)
        {
            for (int i = 0; i < spriteRenderers.Length; i++)
            {
                if (spriteRenderers[i] != null && spriteRenderers[i].material != null)
                {
                    // The item's recolorable flag at the same index picks the recolor or normal
                    // material for that renderer.
                    spriteRenderers[i].material = item.recolorable[i] ? recolorMaterial : normalMaterial;
                }
            }
        }
    }

    void SetOverrideIconsMaterialAndSpriteAndColors(AvatarItem item)
    {
        if (spriteRenderers != null && spriteRenderers.Length > 0)
        {
            // Only the first renderer is set up, with colors taken from overrideIconColors instead
            // of the item's normal colors.
            spriteRenderers[0].material = item.overrideIconRecolorable ? recolorMaterial : normalMaterial;
            spriteRenderers[0].sprite = item.overrideIcon;
            _overrideIconRecolorableArray[0] = item.overrideIconRecolorable;

            avatarShaderBuddy.renderers = spriteRenderers;
            avatarShaderBuddy.colors = item.overrideIconColors;
            avatarShaderBuddy.recolorable = _overrideIconRecolorableArray;
            avatarShaderBuddy.UpdatePropertBlock();
        }
    }

    void SetSortingLayer(SortingLayer sortingLayer)
    {
        foreach (SpriteRenderer spriteRenderer in spriteRenderers)
        {
            if (spriteRenderer != null)
            {
                spriteRenderer.sortingLayerID = sortingLayer.id;
            }
        }

        // The head renderer is set on its own and only when assigned.
        if (headRenderer != null)
        {
            headRenderer.sortingLayerID = sortingLayer.id;
        }
    }

    /// <summary>
    /// Hands the renderers, the item colors and the per-renderer recolor flags to the helper, then
    /// has it apply them.
    /// </summary>
    public void UpdateItemColors(AvatarItem item)
    {
        avatarShaderBuddy.renderers = spriteRenderers;
        avatarShaderBuddy.colors = item.colors;
        avatarShaderBuddy.recolorable = item.recolorable;
        avatarShaderBuddy.UpdatePropertBlock();
    }

    public void PressedButton()
    {
        var storeEntry = StoreManager.Instance.GetStoreEntry(_storeEntryId);

        // A tile is locked only when it is neither owned nor free. The popup gets this tile so a
        // purchase can update it.
        if (!isOwned && !isFree)
        {
            Store.instance.buyPopup.Pop(storeEntry, this);
            AnimalAnalytics.OnClickedStoreItem(storeEntry.item.name, isLocked: true);
        }
        else
        {
            if (storeEntry.item.IsAvatarItem())
            {
                PressedAvatarItemButton(storeEntry);
            }
            else if (storeEntry.item.IsTauntItem())
            {
                PressedTauntItemButton(storeEntry);
            }
        }
    }

    void PressedTauntItemButton(StoreEntry entry)
    {
        // Networked games send the taunt as a command by entry id. Offline, it plays on the local
        // avatar directly.
        if (GameManager.IsNetworkedGame())
        {
            LocalPlayer.PlayerInstance.CallCmdPlayTaunt(entry.id);
        }
        else
        {
            PlayerMemory.Instance.avatarAnimator.Taunt(entry.item as TauntItem);
        }

        AnimalAnalytics.OnClickedTaunt(entry.item.name);
    }

    void PressedAvatarItemButton(StoreEntry entry)
    {
        var storeItem = entry.item as AvatarItem;

        // This runs before the equipped check. If the equipped hat is pressed, its own tile is
        // reset to owned and removed from the map, then it is unequipped below. If the equipped
        // skin is pressed, the skin guard leaves its tile alone and nothing changes.
        UpdateAnyEquippedIconsOfSameAvatarItemType(storeItem.type, entry.id);

        ButtonClickSound.PlayChangeItemButtonSfx();

        if (PlayerMemory.Appearance.IsEquipped(entry))
        {
            // Skin can't be unequipped, so pressing the equipped skin keeps it as it is.
            if (storeItem.type != AvatarItem.AvatarItemType.Skin)
            {
                PlayerMemory.Appearance.UnequipItem(storeItem.type);

                PlayerMemory.Instance.avatarMapper.UnequipAvatarItem(storeItem.type);

                if (GameManager.IsNetworkedGame())
                {
                    LocalPlayer.PlayerInstance.CallCmdUnequipAvatarItem(storeItem.type);
                }

                equippedUI.SetActive(false);
                notOwnedUI.SetActive(false);
                ownedUI.SetActive(true);
            }
        }
        else
        {
            Equip(entry);
        }

        AnimalAnalytics.OnClickedStoreItem(entry.item.name, isLocked: false);
    }

    /// <summary>
    /// Performs the duty of equipping an avatar item onto the player's avatar.
    /// </summary>
    public void Equip(StoreEntry entry)
    {
        var storeItem = entry.item as AvatarItem;

        // Add throws on a duplicate id. Callers reset and remove the previous same-type tile
        // first, and an equipped skin never reaches here.
        equippedIcons.Add(entry.id, this);

        PlayerMemory.Appearance.EquipItem(entry.id, storeItem.type);

        // Called after EquipItem, so the hat and hair passed in already include the item being
        // equipped when it is a hat or hair.
        PlayerMemory.Instance.avatarMapper.EquipAvatarItem(storeItem, PlayerMemory.Appearance.hat, PlayerMemory.Appearance.hair);

        if (GameManager.IsNetworkedGame())
        {
            LocalPlayer.PlayerInstance.CallCmdEquipAvatarItem(entry.id, storeItem.type);
        }

        equippedUI.SetActive(true);
        notOwnedUI.SetActive(false);
        ownedUI.SetActive(false);
    }

    public void UpdateAnyEquippedIconsOfSameAvatarItemType(AvatarItem.AvatarItemType avatarItemType, long newStoreEntryIdBeingEquipped)
    {
        //get equipped Id of existing type, update the icon to not have the "Equipped" UI
        long oldStoreEntryIdOfSameAvatarItemType = PlayerMemory.Appearance.GetEquippedId(avatarItemType);
        // Id 0 means nothing of this type is equipped. Re-equipping the same skin keeps its tile
        // marked as equipped.
        if (oldStoreEntryIdOfSameAvatarItemType != 0 &&
            !(avatarItemType == AvatarItem.AvatarItemType.Skin && oldStoreEntryIdOfSameAvatarItemType == newStoreEntryIdBeingEquipped))
        {
            StoreIcon oldIcon;
            // If no tile is registered for the old id, no UI changes.
            if (equippedIcons.TryGetValue(oldStoreEntryIdOfSameAvatarItemType, out oldIcon))
            {
                oldIcon.equippedUI.SetActive(false);
                oldIcon.notOwnedUI.SetActive(false);
                oldIcon.ownedUI.SetActive(true);
                equippedIcons.Remove(oldStoreEntryIdOfSameAvatarItemType);
            }
        }
    }
}
