/*
 * Plays sound effects chosen by string key. A scene-wide AudioCollection holds keyed
 * AudioCollectionItem entries, each owning a set of clips. The static play methods look up the
 * entry through the registered instance, pick a clip either at random or by index, and pass it to
 * AudioManager with a pitch.
 */
using UnityEngine;

[System.Serializable]
public class AudioCollectionItem {
    public string key;
    public AudioClip[] audioClips = new AudioClip[0];

    /// <summary>
    /// Not serialized, so the pool is built at runtime on first use rather than saved with the
    /// item.
    /// </summary>
    [System.NonSerialized]
    private RandomPool randomPool;

    public AudioClip GetRandomClip() {

        // The first call sizes the pool to the clip count. Later calls refill it only after it
        // reports empty, and the number it returns is used directly as a clip index.
        if (randomPool == null) {
            randomPool = new RandomPool(this.audioClips.Length);
        } else if (randomPool.IsEmpty()) {
            randomPool.Refill();
        }

        return audioClips[randomPool.GetRandomNumber()];
    }

    /// <summary>
    /// An out-of-range index returns null, and that null is still passed on to AudioManager by
    /// PlaySoundFromCollection.
    /// </summary>
    public AudioClip GetClipAtIndex(int index) {
        if(index >= 0 && index < audioClips.Length) {
            return audioClips[index];
        }
        return null;
    }
}

[System.Serializable]
public class AudioCollection : MonoBehaviour {
    private static AudioCollection instance = null;

    public AudioCollectionItem[] collections = new AudioCollectionItem[0];

    /// <summary>
    /// The instance is registered when this object wakes; if several exist, the last one to wake is
    /// used.
    /// </summary>
    private void Awake() {
        instance = this;
    }

    public static void PlayRandomSoundFromCollection(string collectionKey, float pitch = 1.0f) {
        AudioCollectionItem collection = null;
        bool foundCollection = false;

        // Without a registered instance, a matching key or an AudioManager, the call quietly does
        // nothing.
        if (instance != null) {
            foundCollection = instance.GetCollection(collectionKey, out collection);
        }

        if (foundCollection == true && AudioManager.Instance != null) {
            AudioManager.Instance.PlaySFXWithPitch(collection.GetRandomClip(), pitch);
        }
    }

    public static void PlaySoundFromCollection(string collectionKey, int soundIndex, float pitch = 1.0f) {
        AudioCollectionItem collection = null;
        bool foundCollection = false;

        if (instance != null) {
            foundCollection = instance.GetCollection(collectionKey, out collection);
        }

        if (foundCollection == true && AudioManager.Instance != null) {
            AudioManager.Instance.PlaySFXWithPitch(collection.GetClipAtIndex(soundIndex), pitch);
        }
    }

    /// <summary>
    /// A linear search where the first entry with a matching key wins, so any later duplicates are
    /// never reached.
    /// </summary>
    private bool GetCollection(string key, out AudioCollectionItem collection) {
        collection = null;

        for (int i = 0; i < collections.Length; ++i) {
            if(collections[i].key == key) {
                collection = collections[i];
                return true;
            }
        }

        return false;
    }

    private void OnDestroy() {
        // Clears the static reference only if it still points here, so destroying an older copy
        // leaves a newer registration in place.
        if (instance == this) {
            instance = null;
        }
    }
}
