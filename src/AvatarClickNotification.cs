/*
 * Shows a ring on the avatar until the player first clicks it, using a PlayerPrefs value as the
 * flag.
 */
using UnityEngine;

public class AvatarClickNotification : MonoBehaviour {
    public GameObject notificationRing;

    public void Initialize() {
        if (PlayerPrefs.GetInt(PlayerPrefsHelper.hasClickedAvatar) == PlayerPrefsHelper.hasClickedAvatarValue) {
            notificationRing.SetActive(true);
        }
    }

    public void ClickAvatar() {
        if (PlayerPrefs.GetInt(PlayerPrefsHelper.hasClickedAvatar) == PlayerPrefsHelper.hasClickedAvatarValue) {
            // Moving the stored value past the expected one means later Initialize and ClickAvatar
            // calls no longer match, so the ring stays hidden.
            PlayerPrefs.SetInt(PlayerPrefsHelper.hasClickedAvatar, PlayerPrefsHelper.hasClickedAvatarValue + 1);
            notificationRing.SetActive(false);
        }
    }
}
