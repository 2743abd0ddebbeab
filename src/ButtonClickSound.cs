/*
 * Routes a UI button's clicks to one of the menu sounds. Start hooks PlayClickSfx onto the Button
 * on the same GameObject, and PlayClickSfx checks the flags in the order back, item, buy, falling
 * back to the plain click. The static methods let other code play the same sounds without an
 * instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonClickSound : MonoBehaviour {
    public bool isBackButton = false;
    public bool isItemButton = false;
    public bool isBuyButton = false;

    void Start() {
        // Requires a Button on this GameObject; Start runs once, so the listener is added only
        // once.
        Button btn = GetComponent<Button>();
        btn.onClick.AddListener(PlayClickSfx);
    }

    public void PlayClickSfx() {
        if(isBackButton) {
            MenuMusicManager.PlayBackButtonSfx();
        } else if(isItemButton) {
            MenuMusicManager.PlayChangeButtonSfx();
        } else if(isBuyButton) {
            MenuMusicManager.PlayBuyButtonSfx();
        } else {
            MenuMusicManager.PlayButtonSfx();
        }
    }

    public static void PlayButtonSfx() {
        MenuMusicManager.PlayButtonSfx();
    }

    public static void PlayChangeItemButtonSfx() {
        MenuMusicManager.PlayChangeButtonSfx();
    }

    public static void PlayBuyButtonSfx() {
        MenuMusicManager.PlayBuyButtonSfx();
    }
}
