/*
 * Recolors a ready indicator each frame from the client connection's ready flag, only in networked
 * games with a local player; otherwise the color stays. DontDestroyOnLoad keeps it across scenes.
 */
using UnityEngine;
using UnityEngine.UI;

public class NetworkInfo : MonoBehaviour {
    public Image readyIndicator;
    public Color notReadyColor;
    public Color readyColor;

    void Awake() {
        DontDestroyOnLoad(this);
    }

    void Update() {
        if (GameManager.IsNetworkedGame() && LocalPlayer.PlayerInstance != null) {
            if(GameManager.instance.client.connection.isReady) {
                readyIndicator.color = readyColor;
            } else {
                readyIndicator.color = notReadyColor;
            }
        }
    }
}
