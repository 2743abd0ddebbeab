using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using System.Xml.Serialization;

/// <summary>
/// Orders players by total score, highest first, breaking ties by network id so that equal scores
/// still sort the same way every time.
/// </summary>
internal class PlayerTotalScoreSort : IComparer<Player> 
{
	#region IComparer<Player> implementation

	public int Compare (Player p1, Player p2)
	{
		// A null player sorts ahead of any real player; two nulls also give -1, so nulls are never
		// reported as equal.
		if (p1 == null)
		{
			return -1;
		}

		if (p2 == null)
		{
			return 1;
		}
		
		int returnVal = p1.totalScore.CompareTo(p2.totalScore);
		
		returnVal = -1 * returnVal; // Swaps the return value so the sort ends up in descending order not ascending
		
		if (returnVal == 0)
		{
			// Tie-break on netId ascending: two players on 120 with ids 3 and 7 come out as 3 then
			// 7.
			returnVal = Comparer<uint>.Default.Compare(p1.netId.Value, p2.netId.Value);
		}
		
		return returnVal;
	}

	#endregion
}

/// <summary>
/// Same ordering as PlayerTotalScoreSort, but by the score of the current game rather than the
/// running total.
/// </summary>
internal class PlayerGameScoreSort : IComparer<Player> 
{
	#region IComparer<Player> implementation

	public int Compare (Player p1, Player p2)
	{
		if (p1 == null)
		{
			return -1;
		}
		
		if (p2 == null)
		{
			return 1;
		}

		int returnVal = p1.gameScore.CompareTo(p2.gameScore);
		
		returnVal = -1 * returnVal; // Swaps the return value so the sort ends up in descending order not ascending
		
		if (returnVal == 0)
		{
			returnVal = Comparer<uint>.Default.Compare(p1.netId.Value, p2.netId.Value);
		}
		
		return returnVal;
	}

	#endregion
}

/// <summary>
/// Game selector holds the information of the object that selected the start mini-game.
/// </summary>
public struct GameSelector
{
	public NetworkInstanceId selectorId;
	public string selectorName;

	override public string ToString ()
	{
		return "GameSelector[id: " + selectorId + ", selectorName: " + selectorName + "]";
	}
}

/// <summary>
/// Countdown of a number of seconds
/// </summary>
public struct Countdown
{
	public short currentTime;
	public short totalTime;
	
	/// <summary>
	/// Takes ints for convenience and narrows them to short; values outside -32768..32767 wrap
	/// instead of throwing.
	/// </summary>
	public Countdown(int currentTime, int totalTime)
	{
		this.currentTime = (short) currentTime;
		this.totalTime = (short) totalTime;
	}
}

/// <summary>
/// Serializable, so the list is written and read along with the rest of the player save.
/// </summary>
[Serializable]
public class PlayerInventory
{
	public List<long> ownedItems;
	
	public PlayerInventory ()
	{
	}

	/// <summary>
	/// Use this rather than the constructor: the constructor leaves ownedItems null, and every
	/// method here dereferences it.
	/// </summary>
	public static PlayerInventory CreateNewInventory()
	{
		PlayerInventory newInventory;
		newInventory = new PlayerInventory();

		newInventory.ownedItems = new List<long>();
		return newInventory;
	}
	
	/// <summary>
	/// Duplicates are ignored, so Firebase is told about each item only once, on the first
	/// purchase.
	/// </summary>
	public void SetItemAsOwned(long itemID)
	{
		if (!ownedItems.Contains(itemID))
		{
			ownedItems.Add(itemID);
            FirebaseConnection.Instance.UserBoughtItem(itemID);
		}
	}

	public bool PlayerOwnsItem (long itemID)
	{
		for (int i = 0; i < ownedItems.Count; i++)
		{
			if (ownedItems[i] == itemID)
			{
				return true;
			}
		}

		return false;
	}
}

/// <summary>
/// Everything the player keeps between sessions; written to a main file and mirrored to a backup
/// file.
/// </summary>
[Serializable]
public class PlayerMemoryData
{
	public string firebaseUID;
	public string playerName;
    public int tickets;
    public int level;
    public int exp;

    public IAPPackage ownedPackages;

	public Appearance appearance;
	public PlayerInventory inventory;
	public PlayerHighScores highScores;

	private const string dataSaveFile = "PlayerMemoryData";
	private const string backupSaveFile = "PlayerMemoryData_Backup";

	public PlayerMemoryData () 
	{
	}

	/// <summary>
	/// A fresh level 1 profile with no tickets, no exp and only the Free package. The empty name
	/// makes PlayerHasCreatedAvatar false, so SavePlayerData will not write it.
	/// </summary>
	public static PlayerMemoryData CreateDefaultPlayerMemoryData() 
	{
		PlayerMemoryData defaultPlayerMemoryData = new PlayerMemoryData();

		defaultPlayerMemoryData.playerName = string.Empty; // Start with empty player name
        defaultPlayerMemoryData.tickets = 0;
        defaultPlayerMemoryData.level = 1;
        defaultPlayerMemoryData.exp = 0;
        defaultPlayerMemoryData.ownedPackages = IAPPackage.Free;

		defaultPlayerMemoryData.appearance = new Appearance(568196639068520448L);
		defaultPlayerMemoryData.inventory = PlayerInventory.CreateNewInventory();
		defaultPlayerMemoryData.highScores = PlayerHighScores.CreateNewPlayerHighScores();

        Debug.Log("initOwnedPackages: " + PlayerMemory.PackageToString(defaultPlayerMemoryData.ownedPackages));

		return defaultPlayerMemoryData;
	}

	public static bool SaveDataExists()
	{
		return WonderIO.FileExists(dataSaveFile);
	}

	/// <summary>
	/// Returns null when no main save exists, even if a backup exists; the backup is only read when
	/// the main file is present but fails to load.
	/// </summary>
	public static PlayerMemoryData Load()
	{
		PlayerMemoryData loadedPlayerMemoryData = null;
		
		// First try to load the main save
		if (WonderIO.FileExists(dataSaveFile))
		{
			loadedPlayerMemoryData = WonderIO.LoadObject<PlayerMemoryData>(dataSaveFile);
			
			// If saving failed. Load from backup instead
			if (loadedPlayerMemoryData == null)
			{
				loadedPlayerMemoryData = WonderIO.LoadObject<PlayerMemoryData>(backupSaveFile);
			}
		}

        if (loadedPlayerMemoryData != null)
        {
            Debug.Log("loadData: " + PlayerMemory.PackageToString(loadedPlayerMemoryData.ownedPackages));
        }

		return loadedPlayerMemoryData;
	}
	
	// Save the player data to a file
	public void Save()
	{
		// The main file is written first and the backup only after it succeeds, so a failed write
		// can never spoil both copies.
		bool success = WonderIO.SaveObject<PlayerMemoryData>(this, dataSaveFile);
		if (success)
		{
			// At this point we are certain that we have a correct save (assulming that we have read write access to the device)
			// It is now safe to overwrite the backup save (otherwise we would be overwriting the backup save with an error!
			WonderIO.SaveObject<PlayerMemoryData>(this, backupSaveFile);
		}
		else
		{
			Debug.LogError("Failed to save player data! Out of disc space?");
		}
	}

	/// <summary>
	/// Removes both the main and the backup copy, each only if it exists; logs when neither is
	/// found.
	/// </summary>
	public static void DeleteSaves()
	{
		bool noSavesToDelete = true;

		if (WonderIO.FileExists(dataSaveFile))
		{
			noSavesToDelete = false;
			WonderIO.DeleteFile(dataSaveFile);
			Debug.Log("Deleted player data save file");
		}

		if (WonderIO.FileExists(backupSaveFile))
		{
			noSavesToDelete = false;
			WonderIO.DeleteFile(backupSaveFile);
			Debug.Log("Deleted player data backup save file");
		}

		if (noSavesToDelete == true)
		{
			Debug.Log("No player data exists!");
		}
	}
}
