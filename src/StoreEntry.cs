/*
 * One store listing, pairing an id with its item, rarity, ticket price and release status.
 */
using UnityEngine;


[System.Serializable]
public class StoreEntry
{
    public long id;
    public StoreItem item;
	public RarityType rarity;
	public int price;
	public ItemStoreStatus status;  



	public enum ItemStoreStatus  
	{
		UnderDevelopment, Production, Discontinued
	}

	public enum RarityType  
	{
        Free, Common, Uncommon, Rare, Epic, Legendary
	}
}
