/*
 * Pop-up message (multiplier or bonus) placed vertically relative to its design-time position and
 * played through an animator "Show" trigger. Awake records that position, each Show moves the
 * message from it, and Activate toggles the child elements as driven by
 * MultiplierWaitingBehaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class Multiplier : MonoBehaviour {
    public GameObject[] elements;
    public Text label;
    public Text score;

    Animator animator;
    RectTransform rectTransform;
    /// <summary>
    /// Anchored position captured in Awake; offsets are applied from it, so repeated shows never
    /// accumulate.
    /// </summary>
    Vector3 midPosition;

    const string showTrigger = "Show";

    void Awake () {
        rectTransform = GetComponent<RectTransform>();
        animator = GetComponent<Animator>();
        midPosition = rectTransform.anchoredPosition3D;
    }

    public void Show(MessagePosition msgPosition, float customPosition = 0f) {
        PositionMessage(msgPosition, customPosition);
        animator.SetTrigger(showTrigger);
    }
    public void Show(MessagePosition msgPosition, string label, int score, float customMessagePosition = 0f) {
        // Texts are set only when both references exist; otherwise the message shows with its
        // current text.
        if(this.label != null && this.score != null) {
            this.label.text = label;
            this.score.text = score.ToString();
        }
        Show(msgPosition, customMessagePosition);
    }

    void PositionMessage(MessagePosition msgPosition, float customPosition = 0f) {
        Vector3 offset = Vector3.zero;
        // High adds 200 and Low subtracts 400; Custom uses customPosition, and any other value
        // returns to the middle.
        if (msgPosition == MessagePosition.High) {
            offset = Vector3.up * 200f;
        } else if (msgPosition == MessagePosition.Low) {
            offset = Vector3.up * -400f;
        }else if (msgPosition == MessagePosition.Custom) {
            offset = Vector3.up * customPosition;
        }
        rectTransform.anchoredPosition3D = midPosition + offset;
    }

    public void Activate(bool activate) {
        for(int i = 0; i < elements.Length; i++) {
            elements[i].SetActive(activate);
        }
    }
}
