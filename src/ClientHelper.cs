/*
 * Keeps the client's list of players in one shared instance. The nested class's static constructor
 * creates and initializes that instance on first access. It answers questions about the players:
 * how many non-null entries there are, which IAP packages all of them own, and how many own a
 * given package. Null entries are skipped when counting and combining.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClientHelper
{
    private ConcurrentList<Player> _players;

    public static ClientHelper Instance { get { return Nested._instance; } }

    private void Init()
    {
        _players = new ConcurrentList<Player>();
    }

    public void AddPlayer(Player player)
    {
        _players.Add(player);
    }

    public void RemovePlayer(Player player)
    {
        _players.Remove(player);
    }

    public ConcurrentList<Player> GetPlayers()
    {
        // Returns the stored list itself when its first entry is non-null. Otherwise it returns a
        // new empty list, so additions to that result never reach the stored players.
        if (_players.Count > 0 && _players[0] != null)
        {
            return _players;
        }

        return new ConcurrentList<Player>();
    }

    public int GetPlayersCount()
    {
        int result = 0;
        for (int i = 0; i < _players.Count; i++)
        {
            if (_players[i] != null)
            {
                result++;
            }
        }
        return result;
    }

    /// <summary>
    /// Starts from Free and, when players exist, ANDs the package flags of every non-null player.
    /// For example, if one owns A|B and another owns B|C, the result is B. An empty list, or a null
    /// first entry, gives Free.
    /// </summary>
    public IAPPackage GetAvailableGamesFromPlayersPackages()
    {
        Debug.Log("_PlayersCount: " + _players.Count);
        IAPPackage validGamePackagesForPlayers = IAPPackage.Free;
        if (_players.Count > 0 && _players[0] != null)
        {
            validGamePackagesForPlayers = _players[0].ownedIAPPackages;

            for (int i = 0; i < _players.Count; i++)
            {
                if (_players[i] != null)
                {
                    validGamePackagesForPlayers &= _players[i].ownedIAPPackages;
                }
            }

            Debug.Log("validGamePackagesForPlayers: " + validGamePackagesForPlayers);
        }
        return validGamePackagesForPlayers;
    }

    /// <summary>
    /// Besides counting, builds one log line naming the players with and without the package, along
    /// with what each one owns.
    /// </summary>
    public int HowManyPlayersUnlockedGame(IAPPackage requiredPackage)
    {
        int count = 0;
        string msg = "requiredPackage: " + PlayerMemory.PackageToString(requiredPackage);
        string withPackageMsg = "\nwithPackage: ";
        string withoutPackageMsg = "\nwithoutPackage: ";
        for (int i = 0; i < _players.Count; i++)
        {
            if (_players[i] != null)
            {
                if (_players[i].HasIAPPackage(requiredPackage))
                {
                    count++;
                    withPackageMsg += _players[i].playerName + "(" + PlayerMemory.PackageToString(_players[i].ownedIAPPackages) + "),";
                }
                else
                {
                    withoutPackageMsg += _players[i].playerName + "(" + PlayerMemory.PackageToString(_players[i].ownedIAPPackages) + "),";
                }
            }
        }

        Debug.Log(msg + withPackageMsg + withoutPackageMsg);

        return count;
    }

    class Nested
    {
        /// <summary>
        /// Runs once, on first access to _instance, so Init always happens before Instance is
        /// returned.
        /// </summary>
        static Nested()
        {
            _instance = new ClientHelper();
            _instance.Init();
        }
        internal static readonly ClientHelper _instance;
    }
}
