/*
 * Gives static access to the peel game's sound clips through the most recently awakened instance.
 * Every Play method does nothing while no instance is set, including after OnDestroy clears it.
 * Methods that take an array pick a random clip, so each of those arrays needs at least one entry.
 */
using UnityEngine;

public class BananaPeelAudioManager : MonoBehaviour {
    public AudioClip[] happys;
    public AudioClip[] angrys;
    public AudioClip[] approves;
    public AudioClip[] disaproves;
    public AudioClip bananaHit;
    public AudioClip swallow;
    public AudioClip[] slaps;

    private static BananaPeelAudioManager instance;

    private void Awake() {
        instance = this;
    }

    public static void PlayHappySound() {
        if (instance != null) {
            AudioManager.Instance.PlaySFX(instance.happys[Random.Range(0, instance.happys.Length)]);
        }
    }

    public static void PlayAngrySound() {
        if (instance != null) {
            AudioManager.Instance.PlaySFX(instance.angrys[Random.Range(0, instance.angrys.Length)]);
        }
    }

    public static void PlayApproveSound() {
        if (instance != null) {
            AudioManager.Instance.PlaySFX(instance.approves[Random.Range(0, instance.approves.Length)]);
        }
    }

    public static void PlayDisaproveSound() {
        if (instance != null) {
            AudioManager.Instance.PlaySFX(instance.disaproves[Random.Range(0, instance.disaproves.Length)]);
        }
    }

    public static void PlaySlapSound() {
        if (instance != null) {
            AudioManager.Instance.PlaySFX(instance.slaps[Random.Range(0, instance.slaps.Length)]);
        }
    }

    public static void PlayBananaHit() {
        if (instance != null) {
            AudioManager.Instance.PlaySFX(instance.bananaHit);
        }
    }

    public static void PlaySwallow() {
        if (instance != null) {
            AudioManager.Instance.PlaySFX(instance.swallow);
        }
    }

    private void OnDestroy() {
        // After this the static calls do nothing, even if another instance set itself earlier.
        instance = null;
    }
}
