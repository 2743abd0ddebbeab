/*
 * Store item asset flagged as a taunt, carrying the taunt's icon and text; its item type defaults
 * to Taunt.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "TauntItem", menuName = "Avatar/TauntItem", order = 2)]
public class TauntItem : StoreItem {
	public Sprite tauntIcon;
	public string tauntText;
	public AvatarItem.AvatarItemType type = AvatarItem.AvatarItemType.Taunt;

	public override bool IsTauntItem() {
		return true;
	}

	public override AvatarItem.AvatarItemType GetItemType() {
		return type;
	}
}
