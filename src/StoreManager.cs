/*
 * Lazily created singleton that loads StoreData from Resources on first use and indexes its
 * entries by id. A lookup returns null for an unknown id, and the typed getters also return null
 * when the item is of another type.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreManager
{
    private static StoreManager _instance;

    private Dictionary<long, StoreEntry> _storeItemIdToEntryMapping;

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so every id in the asset must be unique.
    /// </summary>
    private StoreManager()
    {
        var storeData = Resources.Load<StoreData>("StoreData");
        _storeItemIdToEntryMapping = new Dictionary<long, StoreEntry>();

        for (int i = 0; i < storeData.storeItemEntrys.Count; i++)
        {
            _storeItemIdToEntryMapping.Add(storeData.storeItemEntrys[i].id, storeData.storeItemEntrys[i]);
        }

        storeData = null;
    }

    /// <summary>
    /// The first access builds the instance and loads the asset at that moment.
    /// </summary>
    public static StoreManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new StoreManager();
            }

            return _instance;
        }
    }

    public int StoreEntryCount
    {
        get
        {
            return _storeItemIdToEntryMapping.Count;
        }
    }

    /// <summary>
    /// Returns a new array on each call, but its elements are the same entry objects the map holds,
    /// so changes to them are seen everywhere.
    /// </summary>
    public StoreEntry[] AllStoreEntrys
    {
        get
        {
            StoreEntry[] copiedStoreEntrys = new StoreEntry[_storeItemIdToEntryMapping.Count];
            _storeItemIdToEntryMapping.Values.CopyTo(copiedStoreEntrys, 0);
            return copiedStoreEntrys;
        }
    }

    public bool IsOwned(long storeEntryId)
    {
        return PlayerMemory.Inventory.PlayerOwnsItem(storeEntryId);
    }

    public AvatarItem GetAvatarItem(long storeEntryId)
    {
        var entry = GetStoreEntry(storeEntryId);
        if (entry != null && entry.item is AvatarItem)
        {
            return entry.item as AvatarItem;
        }

        return null;
    }

	public TauntItem GetTauntItem(long storeEntryId)
	{
		var entry = GetStoreEntry(storeEntryId);
		if (entry != null && entry.item is TauntItem)
		{
			return entry.item as TauntItem;
		}

		return null;
	}

    public StoreEntry GetStoreEntry(long storeEntryId)
    {
        StoreEntry storeEntry;
        // On a miss, TryGetValue leaves storeEntry null, which is returned.
        _storeItemIdToEntryMapping.TryGetValue(storeEntryId, out storeEntry);
        if (storeEntry != null)
        {
            return storeEntry;
        }

        return null;
    }
}
