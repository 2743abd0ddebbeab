/*
 * Dresses a sprite-based avatar from store item data. Each AvatarItem's type selects one of the
 * renderer arrays, and equipping an item sets each renderer's material and sprite, then pushes the
 * item's colors through the shared avatarShaderBuddy. EquipAvatar applies every slot of an
 * Appearance in a fixed order, passing the hat and hair ids so the third hair renderer can be
 * hidden under a hat. Unequipping a hat shows that hair renderer again, and unequipping any slot
 * clears its sprites. An item's sprites and recolorable arrays are indexed in step with its
 * renderer array, so they need at least as many entries as there are renderers.
 */
using UnityEngine;

//SETTING CLASS
public class AvatarMapper : MonoBehaviour
{
    [Space(10)]
    public AvatarShaderBuddyRecolorRGB avatarShaderBuddy;

    public GameObject eyes;
    public GameObject mouth;

    public AvatarItem defaultSkinForEditor;

    [Space(10)]
    [Space(20)]
    public Material recolorMaterial;
    public Material normalMaterial;
    public SpriteRenderer[] faceItemLowerRenderers;
    public SpriteRenderer[] faceItemUpperRenderers;
    public SpriteRenderer[] facePaintRenderers;
    public SpriteRenderer[] hairRenderers;
    public SpriteRenderer[] handItemRenderers;
    public SpriteRenderer[] hatRenderers;
    public SpriteRenderer[] legsRenderers;
    public SpriteRenderer[] neckItemRenderers;
    public SpriteRenderer[] shoeRenderers;
    public SpriteRenderer[] skinRenderers;
    public SpriteRenderer[] upperBodyRenderers;

    public SpriteRenderer[] eyeRenderers;
    public SpriteRenderer[] mouthRenderers;

    /// <summary>
    /// An id of 0 means an empty slot and is skipped, so that slot keeps whatever it showed before.
    /// Any other id is looked up through StoreManager and the result goes to the AvatarItem
    /// overload.
    /// </summary>
    public void EquipAvatarItem(long storeItemId, long hatId = 0, long hairId = 0)
    {
        if (storeItemId != 0) {
            var item = StoreManager.Instance.GetAvatarItem(storeItemId);
            EquipAvatarItem(item, hatId, hairId);
        }
    }

    /// <summary>
    /// For a hat, hidden hair is shown again before the hat's sprites are cleared. For every other
    /// type, only the sprites are cleared.
    /// </summary>
    public void UnequipAvatarItem(AvatarItem.AvatarItemType itemType)
    {
        UnequipMayShowSomeHair(itemType);
        ClearSpritesInAvatar(itemType);
    }

    /// <summary>
    /// Hair and hat are both given the appearance's hat and hair ids, so the hair visibility rule
    /// sees both whichever of them is applied. Slots whose id is 0 are skipped and keep their
    /// current sprites.
    /// </summary>
    public void EquipAvatar(Appearance appearance)
    {
        EquipAvatarItem(appearance.faceItemLower);
        EquipAvatarItem(appearance.faceItemUpper);
        EquipAvatarItem(appearance.facePaint);
        EquipAvatarItem(appearance.hair, appearance.hat, appearance.hair);
        EquipAvatarItem(appearance.handItem);
        EquipAvatarItem(appearance.hat, appearance.hat, appearance.hair);
        EquipAvatarItem(appearance.legs);
        EquipAvatarItem(appearance.neckItem);
        EquipAvatarItem(appearance.shoes);
        EquipAvatarItem(appearance.skin);
        EquipAvatarItem(appearance.upperBody);
    }

    /// <summary>
    /// Items of type NONE do nothing. Otherwise hair visibility comes first, then materials and
    /// sprites, and colors come last, after the renderers already hold the new material and sprite.
    /// </summary>
    public void EquipAvatarItem(AvatarItem item, long hatId = 0, long hairId = 0)
    {
        if (item.type != AvatarItem.AvatarItemType.NONE)
        {
            EquipMayHideSomeHair(item, hatId, hairId);
            SetMaterials(item);
            SetSprites(item);
            UpdateItemColors(item);
        }
    }

    //METHODS

    // EQUIP ITEM METHODS
    //hide some hair if hat is wearing

    // hats may have keepHairWithHats = true
    // if hat doesn't have keepHairWithHats => hide hair
    //   - if hat is unequipped => show hair
    private void EquipMayHideSomeHair (AvatarItem item, long hatId, long hairId) {
        // Only hair renderer index 2 is toggled, and nothing happens when there are fewer than
        // three hair renderers. Equipping a hat with keepHairWithHats false while hairId is 12
        // disables hairRenderers[2]. Equipping a hat with hairId 0 leaves it enabled.
        if (hairRenderers.Length > 2 && hairRenderers[2] != null) {
            var type = item.type;
            if (type == AvatarItem.AvatarItemType.Hair) {
                // When equipping hair, the hat is looked up by id. A nonzero hat id that finds no
                // item hides the renderer, and so does a hat without keepHairWithHats.
                var hat = StoreManager.Instance.GetAvatarItem(hatId);
                hairRenderers[2].enabled = hatId == 0 || (hat != null && hat.keepHairWithHats);
            } else if (type == AvatarItem.AvatarItemType.Hat) {
                hairRenderers[2].enabled = hairId == 0 || item.keepHairWithHats;
            }
        }
    }
    /// <summary>
    /// Only unequipping a hat re-enables the hair renderer. Other types leave it as it is.
    /// </summary>
    private void UnequipMayShowSomeHair (AvatarItem.AvatarItemType type) {
        if (hairRenderers.Length > 2 && hairRenderers[2] != null && type == AvatarItem.AvatarItemType.Hat) {
            hairRenderers[2].enabled = true;
        }
    }

    private void SetSprites(AvatarItem item)
    {
        // Renderer i receives item.sprites[i]. Null renderer slots are skipped but still use up an
        // index, so sprite order follows the renderer array's order.
        SpriteRenderer[] renderers = GetSpriteRenderers(item);
        if (renderers != null)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] != null)
                    renderers[i].sprite = item.sprites[i];
            }
        }
    }

    private void SetMaterials(AvatarItem item)
    {
        // recolorable[i] chooses recolorMaterial for renderer i, or normalMaterial when it is
        // false. Null slots are skipped the same way as in SetSprites.
        SpriteRenderer[] renderers = GetSpriteRenderers(item);
        if (renderers != null)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] != null)
                    renderers[i].material = GetMaterial(item.recolorable[i]);
            }
        }
    }

    // GET OBJECT METHODS
    public SpriteRenderer[] GetSpriteRenderers(AvatarItem item)
    {
        return GetSpriteRenderers(item.type);
    }

    /// <summary>
    /// Maps a slot type to its renderer array. NONE and any value without a case return null, which
    /// the callers treat as nothing to do. The returned array is the field itself, so writes to its
    /// elements change the avatar.
    /// </summary>
    public SpriteRenderer[] GetSpriteRenderers(AvatarItem.AvatarItemType type)
    {
        SpriteRenderer[] renderers = null;

        switch (type)
        {
            case AvatarItem.AvatarItemType.NONE:
                break;
            case AvatarItem.AvatarItemType.FaceItemLower:
                renderers = faceItemLowerRenderers;
                break;
            case AvatarItem.AvatarItemType.FaceItemUpper:
                renderers = faceItemUpperRenderers;
                break;
            case AvatarItem.AvatarItemType.FacePaint:
                renderers = facePaintRenderers;
                break;
            case AvatarItem.AvatarItemType.Hair:
                renderers = hairRenderers;
                break;
            case AvatarItem.AvatarItemType.HandItem:
                renderers = handItemRenderers;
                break;
            case AvatarItem.AvatarItemType.Hat:
                renderers = hatRenderers;
                break;
            case AvatarItem.AvatarItemType.Legs:
                renderers = legsRenderers;
                break;
            case AvatarItem.AvatarItemType.NeckItem:
                renderers = neckItemRenderers;
                break;
            case AvatarItem.AvatarItemType.Shoes:
                renderers = shoeRenderers;
                break;
            case AvatarItem.AvatarItemType.Skin:
                renderers = skinRenderers;
                break;
            case AvatarItem.AvatarItemType.UpperBody:
                renderers = upperBodyRenderers;
                break;
        }
        return renderers;
    }

    /// <summary>
    /// Points the shared avatarShaderBuddy at the item's renderer array, gives it the item's colors
    /// and recolorable flags, then calls UpdatePropertBlock. The buddy's state is overwritten on
    /// every call, so each item's colors must be sent right after its renderers are chosen. For a
    /// type without a case, the buddy keeps the previous item's renderers.
    /// </summary>
    public void UpdateItemColors(AvatarItem item)
    {
        if (item.type != AvatarItem.AvatarItemType.NONE)
        {
            switch (item.type)
            {
                case AvatarItem.AvatarItemType.NONE:
                    break;
                case AvatarItem.AvatarItemType.FaceItemLower:
                    avatarShaderBuddy.renderers = faceItemLowerRenderers;
                    break;
                case AvatarItem.AvatarItemType.FaceItemUpper:
                    avatarShaderBuddy.renderers = faceItemUpperRenderers;
                    break;
                case AvatarItem.AvatarItemType.FacePaint:
                    avatarShaderBuddy.renderers = facePaintRenderers;
                    break;
                case AvatarItem.AvatarItemType.Hair:
                    avatarShaderBuddy.renderers = hairRenderers;
                    break;
                case AvatarItem.AvatarItemType.HandItem:
                    avatarShaderBuddy.renderers = handItemRenderers;
                    break;
                case AvatarItem.AvatarItemType.Hat:
                    avatarShaderBuddy.renderers = hatRenderers;
                    break;
                case AvatarItem.AvatarItemType.Legs:
                    avatarShaderBuddy.renderers = legsRenderers;
                    break;
                case AvatarItem.AvatarItemType.NeckItem:
                    avatarShaderBuddy.renderers = neckItemRenderers;
                    break;
                case AvatarItem.AvatarItemType.Shoes:
                    avatarShaderBuddy.renderers = shoeRenderers;
                    break;
                case AvatarItem.AvatarItemType.Skin:
                    avatarShaderBuddy.renderers = skinRenderers;
                    break;
                case AvatarItem.AvatarItemType.UpperBody:
                    avatarShaderBuddy.renderers = upperBodyRenderers;
                    break;
            }
            avatarShaderBuddy.colors = item.colors;
            avatarShaderBuddy.recolorable = item.recolorable;
            avatarShaderBuddy.UpdatePropertBlock();
        }
    }

    /// <summary>
    /// Only the sprites are set to null. Materials and colors stay as the last equip left them.
    /// </summary>
    public void ClearSpritesInAvatar(AvatarItem.AvatarItemType type)
    {
        SpriteRenderer[] renderers = GetSpriteRenderers(type);
        if (renderers == null)
            return;
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i] != null)
                renderers[i].sprite = null;
        }
    }

    /// <summary>
    /// The eyes and mouth objects are toggled together, and either one is skipped when unassigned.
    /// </summary>
    public void SetShowEyesAndMouth(bool isShow)
    {
        if (eyes != null) {
            eyes.SetActive(isShow);
        }

        if (mouth != null) {
            mouth.SetActive(isShow);
        }
    }

    //QUICK AND DIRTY GETTERS
    private Material GetMaterial(bool recolorable)
    {
        return recolorable ? recolorMaterial : normalMaterial;
    }
}
