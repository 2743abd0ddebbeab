/*
 * Each header keeps itself only in its matching mode: the single-player header offline, the other
 * in networked games. The survivor shows either the multiplayer group name or a localized label;
 * the other deactivates its GameObject at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSelectionHeader : MonoBehaviour {
    public bool isSinglePlayerHeader;
    public Text label;

    // Start is called before the first frame update
    void Start() {
        if (ShouldBeActive()) {
            SetText();
        } else {
            gameObject.SetActive(false);
        }
    }

    private void SetText() {
        if (GameManager.IsNetworkedGame()) {
            label.text = PlayerMemory.Instance.multiplayerGroupName;
        } else {
            label.text = Localization.Instance.Localize(LocalizationKeys.SinglePlayerSelectButton);
        }
    }

    private bool ShouldBeActive() {
        if (isSinglePlayerHeader) {
            return !GameManager.IsNetworkedGame();
        } else {
            return GameManager.IsNetworkedGame();
        }
    }
}
