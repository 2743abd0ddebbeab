/*
 * Drives three speech-bubble animators through their "Show" bool, picked by fixed indices: ready,
 * choosing game and taunt. A taunt shows either an icon or localized text, and it hides itself two
 * seconds later unless another taunt was shown in the meantime.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AvatarSpeechBubbleAnimator : MonoBehaviour
{
    public Text tauntBubbleText;
    public Image tauntBubbleIcon;
    public Animator[] bubbles;
    private const int readyBubbleIndex = 0;
    private const int choosingBubbleIndex = 1;
    private const int tauntBubbleIndex = 2;
    private int showTauntCallId = 0;

    private void Start()
    {
    }

    public void ShowReadyBubble(bool show)
    {
        ShowBubble(readyBubbleIndex, show);
        // Showing the ready bubble also hides the choosing bubble. Hiding the ready bubble leaves
        // the choosing bubble untouched.
        if (show)
        {
            ShowBubble(choosingBubbleIndex, false);
        }
    }

    public void ShowChoosingGameBubble(bool show)
    {
        ShowBubble(choosingBubbleIndex, show);
    }

    public void ShowTaunt(TauntItem taunt)
    {
        // Empty or null taunt text means an icon taunt. The text is cleared, and the icon is sized
        // to its sprite.
        var isIcon = string.IsNullOrEmpty(taunt.tauntText);
        tauntBubbleIcon.enabled = isIcon;
        if (isIcon) {
            tauntBubbleIcon.sprite = taunt.tauntIcon;
            tauntBubbleIcon.SetNativeSize();
            tauntBubbleText.text = string.Empty;
        } else {
            try {
                // tauntText must be the name of a LocalizationKeys member. A name that fails to
                // parse shows "ERROR" and logs the name.
                var key = (LocalizationKeys)System.Enum.Parse(typeof(LocalizationKeys), taunt.tauntText);
                tauntBubbleText.text = Localization.Instance.Localize(key);
            } catch {
                tauntBubbleText.text = "ERROR";
                Debug.LogError("Localizing taunt bubble: " + taunt.tauntText + " is not an exisiting LocalizationKey");
            }
        }

        ShowBubble(tauntBubbleIndex, true);
        // Each call bumps the counter and starts a close routine carrying the new value, and only
        // the routine whose id still matches closes the bubble. For taunts at 0 s and 1.5 s, the
        // first routine wakes at 2 s, sees 2 instead of 1 and does nothing, and the second closes
        // the bubble at 3.5 s.
        showTauntCallId++;
        StartCoroutine(CloseBubbleRoutine(showTauntCallId));
    }

    private IEnumerator CloseBubbleRoutine(int callId)
    {
        yield return new WaitForSeconds(2);
        if (showTauntCallId == callId)
        {
            ShowBubble(tauntBubbleIndex, false);
        }
    }

    private void ShowBubble(int bubble, bool show)
    {
        bubbles[bubble].SetBool("Show", show);
    }
}
