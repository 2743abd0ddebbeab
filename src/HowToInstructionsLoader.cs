using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Puts the running mini-game's how-to (the Resources prefab "HowTo/" + scene name) on the
/// client-ready overlay, which stays up until the round starts. It signals nothing, because
/// nothing is left to signal: a networked client is already ready through ClientScene.Ready in
/// GameManager.OnClientSceneChanged, which the server's AwaitClientsSceneLoadings waits for before
/// its 3-2-1 and RpcClientsStartTheMiniGame; in single player, PlayerSinglePlayer takes the scene
/// load as ready and GameManagerSinglePlayer drives the count and the start.
/// </summary>
public static class HowToInstructionsLoader {

    public static void LoadInstructions () {
        string sceneName = SceneManager.GetActiveScene().name;
        GameObject howTo = Resources.Load<GameObject>("HowTo/" + sceneName);

        // A game without a how-to simply shows none.
        if (howTo != null) {
            Object.Instantiate(howTo, MiniGameUI.instance.clientReadyOverlay.transform, false);
        }
    }

}
