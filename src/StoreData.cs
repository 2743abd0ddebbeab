/*
 * Asset that holds the list of store entries, created from the Store/StoreData menu. StoreManager
 * loads it from Resources by that name.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "StoreData", menuName = "Store/StoreData", order = 1)]
public class StoreData : ScriptableObject
{
    public List<StoreEntry> storeItemEntrys = new List<StoreEntry>();
}
