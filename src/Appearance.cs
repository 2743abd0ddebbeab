/*
 * Holds one avatar's equipped store entry id for each slot, with zero marking an empty slot, in
 * public fields that are marked serializable. The lookup, check, equip and unequip methods switch
 * on the avatar item type to pick a slot. All of them read and write PlayerMemory.Appearance
 * rather than the instance they are called on. Equip and unequip change the slot first and then
 * report the change through FirebaseConnection.Instance. An unrecognized item type leaves every
 * slot alone and sends nothing.
 */
using System.Text;

[System.Serializable]
public class Appearance {
	public long faceItemLower;
	public long faceItemUpper;
	public long facePaint;
	public long hair;
	public long handItem;
	public long hat;
	public long legs;
	public long neckItem;
	public long shoes;
	public long skin;
	public long upperBody;

	public Appearance() {

	}

	/// <summary>
	/// Starts with every slot empty (zero) except skin, which takes the given id; for example new
	/// Appearance(7) yields skin=7 and zero in the other ten slots.
	/// </summary>
	public Appearance(long defaultSkinId) {
		faceItemLower = 0;
		faceItemUpper = 0;
		facePaint = 0;
		hair = 0;
		handItem = 0;
		hat = 0;
		legs = 0;
		neckItem = 0;
		shoes = 0;
		skin = defaultSkinId;
		upperBody = 0;
	}

	/// <summary>
	/// Builds a multi-line dump with one tab-indented "name=value," line per slot and no comma
	/// after the last one, closed by ");". A fresh instance prints
	/// "\nAppearance(\n\tfaceItemLower=0,\n" and so on down to "\tupperBody=0\n);".
	/// </summary>
	public override string ToString() {
		StringBuilder builder = new StringBuilder("\nAppearance(\n");
		builder.Append("\tfaceItemLower=");
		builder.Append(faceItemLower);
		builder.Append(",\n");
		builder.Append("\tfaceItemUpper=");
		builder.Append(faceItemUpper);
		builder.Append(",\n");
		builder.Append("\tfacePaint=");
		builder.Append(facePaint);
		builder.Append(",\n");
		builder.Append("\thair=");
		builder.Append(hair);
		builder.Append(",\n");
		builder.Append("\thandItem=");
		builder.Append(handItem);
		builder.Append(",\n");
		builder.Append("\that=");
		builder.Append(hat);
		builder.Append(",\n");
		builder.Append("\tlegs=");
		builder.Append(legs);
		builder.Append(",\n");
		builder.Append("\tneckItem=");
		builder.Append(neckItem);
		builder.Append(",\n");
		builder.Append("\tshoes=");
		builder.Append(shoes);
		builder.Append(",\n");
		builder.Append("\tskin=");
		builder.Append(skin);
		builder.Append(",\n");
		builder.Append("\tupperBody=");
		builder.Append(upperBody);
		builder.Append("\n");
		builder.Append(");");
		return builder.ToString();
	}

	/// <summary>
	/// Returns the id in the slot matching the type, read from PlayerMemory.Appearance and not from
	/// this instance. An unknown type returns zero, the same value as an empty slot, so callers
	/// cannot tell the two cases apart.
	/// </summary>
	public long GetEquippedId(AvatarItem.AvatarItemType avatarItemType) {
		switch (avatarItemType) {
			case AvatarItem.AvatarItemType.FaceItemLower:
				return PlayerMemory.Appearance.faceItemLower;
			case AvatarItem.AvatarItemType.FaceItemUpper:
				return PlayerMemory.Appearance.faceItemUpper;
			case AvatarItem.AvatarItemType.FacePaint:
				return PlayerMemory.Appearance.facePaint;
			case AvatarItem.AvatarItemType.Hair:
				return PlayerMemory.Appearance.hair;
			case AvatarItem.AvatarItemType.HandItem:
				return PlayerMemory.Appearance.handItem;
			case AvatarItem.AvatarItemType.Hat:
				return PlayerMemory.Appearance.hat;
			case AvatarItem.AvatarItemType.Legs:
				return PlayerMemory.Appearance.legs;
			case AvatarItem.AvatarItemType.NeckItem:
				return PlayerMemory.Appearance.neckItem;
			case AvatarItem.AvatarItemType.Shoes:
				return PlayerMemory.Appearance.shoes;
			case AvatarItem.AvatarItemType.Skin:
				return PlayerMemory.Appearance.skin;
			case AvatarItem.AvatarItemType.UpperBody:
				return PlayerMemory.Appearance.upperBody;
			default:
				return 0;
		}
	}

	/// <summary>
	/// Only avatar items are checked against a slot; any other store item returns false without
	/// reading the appearance. The cast depends on IsAvatarItem being true only for AvatarItem
	/// instances.
	/// </summary>
	public bool IsEquipped(StoreEntry storeEntry) {
		if (storeEntry.item.IsAvatarItem()) {
			return IsEquipped(storeEntry.id, ((AvatarItem) storeEntry.item).type);
		}
		return false;
	}

	/// <summary>
	/// True when the given id is the one in PlayerMemory.Appearance's slot for that type. Passing
	/// zero returns true for any empty slot, since zero is the empty marker, and an unknown type
	/// returns false.
	/// </summary>
	public bool IsEquipped(long storeEntryId, AvatarItem.AvatarItemType avatarItemType) {
		switch (avatarItemType) {
			case AvatarItem.AvatarItemType.FaceItemLower:
				return storeEntryId == PlayerMemory.Appearance.faceItemLower;
			case AvatarItem.AvatarItemType.FaceItemUpper:
				return storeEntryId == PlayerMemory.Appearance.faceItemUpper;
			case AvatarItem.AvatarItemType.FacePaint:
				return storeEntryId == PlayerMemory.Appearance.facePaint;
			case AvatarItem.AvatarItemType.Hair:
				return storeEntryId == PlayerMemory.Appearance.hair;
			case AvatarItem.AvatarItemType.HandItem:
				return storeEntryId == PlayerMemory.Appearance.handItem;
			case AvatarItem.AvatarItemType.Hat:
				return storeEntryId == PlayerMemory.Appearance.hat;
			case AvatarItem.AvatarItemType.Legs:
				return storeEntryId == PlayerMemory.Appearance.legs;
			case AvatarItem.AvatarItemType.NeckItem:
				return storeEntryId == PlayerMemory.Appearance.neckItem;
			case AvatarItem.AvatarItemType.Shoes:
				return storeEntryId == PlayerMemory.Appearance.shoes;
			case AvatarItem.AvatarItemType.Skin:
				return storeEntryId == PlayerMemory.Appearance.skin;
			case AvatarItem.AvatarItemType.UpperBody:
				return storeEntryId == PlayerMemory.Appearance.upperBody;
			default:
				return false;
		}
	}

	public void EquipItem(long storeEntryId, AvatarItem.AvatarItemType avatarItemType) {
		// The default branch sets this to false, so an unknown type sends no notifications at all.
		bool itemTypeRecognized = true;
		// Holds the slot's previous id, captured before it is overwritten, so the unequip
		// notification can name the item being replaced.
		long oldStoreEntryId = 0;
		switch (avatarItemType) {
			case AvatarItem.AvatarItemType.FaceItemLower:
				oldStoreEntryId = PlayerMemory.Appearance.faceItemLower;
				PlayerMemory.Appearance.faceItemLower = storeEntryId;
				break;
			case AvatarItem.AvatarItemType.FaceItemUpper:
				oldStoreEntryId = PlayerMemory.Appearance.faceItemUpper;
				PlayerMemory.Appearance.faceItemUpper = storeEntryId;
				break;
			case AvatarItem.AvatarItemType.FacePaint:
				oldStoreEntryId = PlayerMemory.Appearance.facePaint;
				PlayerMemory.Appearance.facePaint = storeEntryId;
				break;
			case AvatarItem.AvatarItemType.Hair:
				oldStoreEntryId = PlayerMemory.Appearance.hair;
				PlayerMemory.Appearance.hair = storeEntryId;
				break;
			case AvatarItem.AvatarItemType.HandItem:
				oldStoreEntryId = PlayerMemory.Appearance.handItem;
				PlayerMemory.Appearance.handItem = storeEntryId;
				break;
			case AvatarItem.AvatarItemType.Hat:
				oldStoreEntryId = PlayerMemory.Appearance.hat;
				PlayerMemory.Appearance.hat = storeEntryId;
				break;
			case AvatarItem.AvatarItemType.Legs:
				oldStoreEntryId = PlayerMemory.Appearance.legs;
				PlayerMemory.Appearance.legs = storeEntryId;
				break;
			case AvatarItem.AvatarItemType.NeckItem:
				oldStoreEntryId = PlayerMemory.Appearance.neckItem;
				PlayerMemory.Appearance.neckItem = storeEntryId;
				break;
			case AvatarItem.AvatarItemType.Shoes:
				oldStoreEntryId = PlayerMemory.Appearance.shoes;
				PlayerMemory.Appearance.shoes = storeEntryId;
				break;
			case AvatarItem.AvatarItemType.Skin:
				oldStoreEntryId = PlayerMemory.Appearance.skin;
				PlayerMemory.Appearance.skin = storeEntryId;
				break;
			case AvatarItem.AvatarItemType.UpperBody:
				oldStoreEntryId = PlayerMemory.Appearance.upperBody;
				PlayerMemory.Appearance.upperBody = storeEntryId;
				break;
			default:
				itemTypeRecognized = false;
				break;
		}

		// Unequip of the previous entry is reported before equip of the new one, and it is skipped
		// when the slot was empty (zero). Re-equipping the id already in the slot still sends both
		// calls; for example, hat 5 equipped again with 5 sends unequip 5 and then equip 5.
		if (itemTypeRecognized) {
			if (oldStoreEntryId != 0) {
				FirebaseConnection.Instance.UnequippedAvatarItem(oldStoreEntryId);
			}
			FirebaseConnection.Instance.EquippedAvatarItem(storeEntryId);
		}
	}

	/// <summary>
	/// Writes zero into the slot for the type in PlayerMemory.Appearance, marking it empty.
	/// </summary>
	public void UnequipItem(AvatarItem.AvatarItemType avatarItemType) {
		bool itemTypeRecognized = true;
		long oldStoreEntryId = 0;
		switch (avatarItemType) {
			case AvatarItem.AvatarItemType.FaceItemLower:
				oldStoreEntryId = PlayerMemory.Appearance.faceItemLower;
				PlayerMemory.Appearance.faceItemLower = 0;
				break;
			case AvatarItem.AvatarItemType.FaceItemUpper:
				oldStoreEntryId = PlayerMemory.Appearance.faceItemUpper;
				PlayerMemory.Appearance.faceItemUpper = 0;
				break;
			case AvatarItem.AvatarItemType.FacePaint:
				oldStoreEntryId = PlayerMemory.Appearance.facePaint;
				PlayerMemory.Appearance.facePaint = 0;
				break;
			case AvatarItem.AvatarItemType.Hair:
				oldStoreEntryId = PlayerMemory.Appearance.hair;
				PlayerMemory.Appearance.hair = 0;
				break;
			case AvatarItem.AvatarItemType.HandItem:
				oldStoreEntryId = PlayerMemory.Appearance.handItem;
				PlayerMemory.Appearance.handItem = 0;
				break;
			case AvatarItem.AvatarItemType.Hat:
				oldStoreEntryId = PlayerMemory.Appearance.hat;
				PlayerMemory.Appearance.hat = 0;
				break;
			case AvatarItem.AvatarItemType.Legs:
				oldStoreEntryId = PlayerMemory.Appearance.legs;
				PlayerMemory.Appearance.legs = 0;
				break;
			case AvatarItem.AvatarItemType.NeckItem:
				oldStoreEntryId = PlayerMemory.Appearance.neckItem;
				PlayerMemory.Appearance.neckItem = 0;
				break;
			case AvatarItem.AvatarItemType.Shoes:
				oldStoreEntryId = PlayerMemory.Appearance.shoes;
				PlayerMemory.Appearance.shoes = 0;
				break;
			case AvatarItem.AvatarItemType.Skin:
				oldStoreEntryId = PlayerMemory.Appearance.skin;
				PlayerMemory.Appearance.skin = 0;
				break;
			case AvatarItem.AvatarItemType.UpperBody:
				oldStoreEntryId = PlayerMemory.Appearance.upperBody;
				PlayerMemory.Appearance.upperBody = 0;
				break;
			default:
				itemTypeRecognized = false;
				break;
		}

		// The notification carries whatever the slot held, including zero when it was already
		// empty; EquipItem, by contrast, skips the unequip call for zero.
		if (itemTypeRecognized) {
			FirebaseConnection.Instance.UnequippedAvatarItem(oldStoreEntryId);
		}
	}
}
