/*
 * Keeps the local player in static fields so other code can reach it, and sends score updates to
 * the single-player or networked player chosen by Init, which must run before SetGameScore.
 */
using UnityEngine;
using UnityEngine.Networking;

public class LocalPlayer: MonoBehaviour
{
    static Player _player;
    static PlayerSinglePlayer _playerSinglePlayer;
    static bool _singlePlayer;

    public static Player PlayerInstance => _player;
    public static PlayerSinglePlayer PlayerInstanceSingleplayer => _playerSinglePlayer;

    public static void Init(Player player, bool singlePlayer = false)
    {
        _singlePlayer = singlePlayer;
        if (singlePlayer)
        {
            // In single-player the player argument is ignored.
            _playerSinglePlayer = GameManagerSinglePlayer.instance.player;
        }
        else
        {
            _player = player;
        }
    }

    public static void SetGameScore(int score)
    {
        if (_singlePlayer)
        {
            _playerSinglePlayer.SetGameScore(score);
        }
        else if (NetworkManager.singleton != null)
        {
            _player.CallCmdSetGameScore(score);
        }
    }
}
