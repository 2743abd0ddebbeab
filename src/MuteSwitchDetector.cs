/*
 * Turns mute state messages, given as strings, into a UnityEvent<bool> that other components
 * subscribe to.
 */
using UnityEngine;

public class MuteSwitchDetector : MonoBehaviour {
    [System.Serializable]
    public class MuteSwitchChangedEvent : UnityEngine.Events.UnityEvent<bool> { }

    public MuteSwitchChangedEvent onMuteSwitchChanged;

    void Start() {
        // Creates the event if none was assigned, so Invoke and AddListener have an object to work
        // on.
        if (onMuteSwitchChanged == null)
            onMuteSwitchChanged = new MuteSwitchChangedEvent();
    }

    void OnDestroy() {
    }

    void OnMuteStateChanged(string message) {
        // bool.Parse accepts "true" or "false" in any case and ignores surrounding whitespace; any
        // other text throws FormatException and the event is not raised.
        bool isMute = bool.Parse(message);
        onMuteSwitchChanged.Invoke(isMute);
    }

    public bool isMuted {
        get {
            return false;
        }
    }
}
