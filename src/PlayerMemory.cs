/*
 * Holds the player's saved profile for the whole process. The first read of Instance runs Init
 * through the nested static constructor: it wakes FirebaseConnection, then loads PlayerMemoryData
 * from disk, or creates defaults and saves them. The static properties read and write straight
 * through to that one data object, and the Exp and Tickets setters also push the new value to
 * FirebaseConnection. Disk writes happen only through SavePlayerData, SetIAPPackageOwned or
 * ClearUserData, and SavePlayerData skips the write while the player name is empty.
 */
using System;
using UnityEngine;

public sealed class PlayerMemory
{
	PlayerMemoryData playerData;

	bool isInitialized = false;

    public const int expNeededForLevelUp = 5;

	private class Nested
    {
		// Explicit static constructor to tell C# compiler
		// not to mark type as beforefieldinit
		static Nested()
		{
			_instance.Init ();
		}
		
		internal static readonly PlayerMemory _instance = new PlayerMemory();
	}

	public static PlayerMemory Instance
    {
		get{
			return Nested._instance;
		}
	}

	public string multiplayerGroupName = string.Empty;
	public int startIndexOfMiniGameMenu = 1; // Min-game menu will start from this index (the none index is not incuded)

    public AvatarMapper avatarMapper;
    public AvatarAnimator avatarAnimator;
    
	void Init()
	{
		if(!isInitialized)
		{
			FirebaseConnection.Instance.WakeUp();

			if(PlayerMemoryData.SaveDataExists())
			{
				playerData = PlayerMemoryData.Load();
			}
			
			// Covers both cases: no save file at all, and a load where the main and backup files
			// both came back null.
			if(playerData == null)
			{
				playerData = PlayerMemoryData.CreateDefaultPlayerMemoryData();
				
				//Save the data here... Data should stay after this point... 
				playerData.Save();
			}
		}
	}

    /// <summary>
    /// Replaces the profile with defaults and saves them straight away through Save, as Init does,
    /// since the empty default name would make SavePlayerData skip the write.
    /// </summary>
    public static void ClearUserData()
    {
        PlayerMemory.Instance.playerData = PlayerMemoryData.CreateDefaultPlayerMemoryData();    
        PlayerMemory.Instance.playerData.Save();
    }

	public static Appearance Appearance
	{
		get
		{
			return Instance.playerData.appearance;
		}
	}

	public static PlayerHighScores HighScores
	{
		get
		{
			return Instance.playerData.highScores;
		}
	}

	public static PlayerInventory Inventory
	{
		get
		{
			return Instance.playerData.inventory;
		}
	}

    public static int Level
    {
        get
        {
            return Instance.playerData.level;
        }
        // Unlike Exp and Tickets, the Level and PlayerName setters neither report to
        // FirebaseConnection nor save.
        set
        {
            Instance.playerData.level = value;
        }
    }

    public static int Exp
    {
        get
        {
            return Instance.playerData.exp;
        }

        set
        {
            Instance.playerData.exp = value;
            FirebaseConnection.Instance.SetUserXP(Instance.playerData.exp);
        }
    }

	public static string PlayerName 
	{ 
		get 
		{
				return Instance.playerData.playerName;
		}
		
		set 
		{
				Instance.playerData.playerName = value;
		}
	}

    public static int Tickets
    {

        get
        {
            return Instance.playerData.tickets;
        }
        set
        {
            Instance.playerData.tickets = value;
            FirebaseConnection.Instance.SetUserTickets(Instance.playerData.tickets);
        }
    }

    public static IAPPackage OwnedPackages
    {
        get
        {
            return Instance.playerData.ownedPackages;
        }
    }

    

    public static void SetIAPPackageOwned(IAPPackage package)
    {
        Debug.Log("beforeSet: " + PackageToString(Instance.playerData.ownedPackages));
        // OR sets the package's bits and keeps any packages already owned. The result is saved at
        // once, if a player name exists.
        Instance.playerData.ownedPackages = Instance.playerData.ownedPackages | package;
        PlayerMemory.SavePlayerData();
        Debug.Log("afterSet: " + PackageToString(Instance.playerData.ownedPackages));
    }

    public static void UnsetIAPPackageOwned(IAPPackage package)
    {
        // Clears only those bits, and does not save.
        Instance.playerData.ownedPackages = Instance.playerData.ownedPackages & ~package;
    }

    public static bool HasIAPPackage(IAPPackage package)
    {
        // True only if every bit of package is owned, so a combined value needs all of its parts.
        return (PlayerMemory.OwnedPackages & package) == package;
    }

    public static string PackageToString(IAPPackage package)
    {
        // Eight-digit binary view for logs: a value of 5 prints as 00000101.
        return Convert.ToString((int)package, 2).PadLeft(8, '0');
    }

    public static bool IsTimeToLevelUp(out int nextLevel)
    {
        nextLevel = PlayerMemory.Level;
        if (PlayerMemory.Level > 0)
        {
            // Level follows 1 + Exp / 5 with integer division. Level 2 with Exp 14 gives 3, so
            // nextLevel is 3 and it returns true. Level 1 with Exp 20 jumps straight to 5. A level
            // of 0 or less returns false with nextLevel left at Level.
            int levelBasedOnExp = 1 + (PlayerMemory.Exp / expNeededForLevelUp);
            if (PlayerMemory.Level < levelBasedOnExp)
            {
                nextLevel = levelBasedOnExp;
                return true;
            }
        }

        return false;
    }

    public static bool PlayerHasCreatedAvatar()
    {
        return !string.IsNullOrEmpty(Instance.playerData.playerName);
    }

    public static void SavePlayerData()
    {
        if (PlayerMemory.PlayerHasCreatedAvatar())
        {
			PlayerMemory.Instance.playerData.Save();
        }
    }
}
