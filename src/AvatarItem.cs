/*
 * Defines a store item that equips into one avatar slot. It holds the item's sprites and colouring
 * data, optional icon overrides, and flags for positioning and hair.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AvatarItem", menuName = "Avatar/AvatarItem", order = 1)]
[System.Serializable]
public class AvatarItem : StoreItem {
    /// <summary>
    /// NONE is first, so a newly created or unset item defaults to it.
    /// </summary>
    public enum AvatarItemType {
        NONE,
        FaceItemLower,
        FaceItemUpper,
        FacePaint,
        Hair,
        HandItem,
        Hat,
        Legs,
        NeckItem,
        Shoes,
        Skin,
        UpperBody,
        Taunt
    }
    public AvatarItemType type;

    public Sprite[] sprites;
    public bool[] recolorable;
    public bool useIndividualColoring;
    public Color32[] colors;

    public Sprite overrideIcon;
    public Color32[] overrideIconColors;
    public bool overrideIconRecolorable;

    public bool repositionItem;
    public bool keepHairWithHats;

    /// <summary>
    /// These overrides let code that holds a plain StoreItem recognise avatar items and find their
    /// slot.
    /// </summary>
    public override bool IsAvatarItem() {
        return true;
    }

    public override AvatarItemType GetItemType() {
        return type;
    }
}
