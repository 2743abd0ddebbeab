/*
 * Hides this object whenever the lobby is on the game mode menu.
 */
using UnityEngine;

public class HideMuteSwitchInLobby : MonoBehaviour {
    public Lobby lobby;
    public MuteSwitchDetector mute;

    void Start() {
        // Start runs only once, after the first OnEnable.
        if (lobby.currentSceneState == StartSceneStates.GameModeMenu) {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Repeats the check each time the object is enabled again, so it stays hidden if reactivated
    /// while the lobby is on the game mode menu.
    /// </summary>
    void OnEnable() {
        Debug.Log("Hello from OnEnable on " + gameObject + " state: " + lobby.currentSceneState);
        if (lobby.currentSceneState == StartSceneStates.GameModeMenu) {
            gameObject.SetActive(false);
        }
    }
}
