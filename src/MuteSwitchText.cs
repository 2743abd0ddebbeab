/*
 * Shows the mute switch state by adding it to the end of a UI Text's original wording each time
 * the detector raises its event.
 */
using UnityEngine;
using UnityEngine.UI;

public class MuteSwitchText : MonoBehaviour {
    private Text textUI;
    private string initialText;
    public MuteSwitchDetector detector;

    void Start() {
        textUI = GetComponent<Text>();
        // The original text is kept so each update rebuilds the label from it instead of appending
        // to the last result.
        initialText = textUI.text;
        textUI.gameObject.SetActive(false);
        // The detector must already have its event, which it creates in its own Start if none was
        // assigned.
        detector.onMuteSwitchChanged.AddListener(OnMuteSwitchChanged);
    }

    private void OnMuteSwitchChanged(bool newState) {
        DisplayMuteSwitchState(newState);
    }

    private void DisplayMuteSwitchState(bool state) {
        // A bool joins a string as "True" or "False", so "Mute: " becomes "Mute: True".
        textUI.text = initialText + state;
    }
}
