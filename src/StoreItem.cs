/*
 * Base asset type for store items. With these defaults an item is neither an avatar nor a taunt
 * item and has type NONE, which StoreMenuManager skips with a warning.
 */
using UnityEngine;

 public class StoreItem : ScriptableObject
{
    public virtual bool IsAvatarItem()
    {
        return false;
    }

    public virtual bool IsTauntItem()
    {
        return false;
    }

    public virtual AvatarItem.AvatarItemType GetItemType()
    {
        return AvatarItem.AvatarItemType.NONE;
    }
}
