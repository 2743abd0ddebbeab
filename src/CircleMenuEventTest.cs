using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

// Class handles displaying cooresponding item number from the sample Circle Menu component.
public class CircleMenuEventTest : MonoBehaviour 
{
    public CircleMenu menu;
    public Text text;

    private Tweener fadeTween;

    /// <summary>
    /// Item ids come from the menu, and the label shows whichever item last gained focus.
    /// </summary>
    void Start()
    {
        // Subscribe to events...
        menu.menuItemEnteredFocusEvent += OnMenuItemEnteredFocus;
        menu.menuItemLostFocusEvent += OnMenuItemLostFocus;
    }

    public void OnMenuItemEnteredFocus(int itemID)
    {
        // Kill any running tweens on the UI text...
        if (fadeTween != null && fadeTween.IsPlaying())
        {
            fadeTween.Kill();
        }

        text.text = "Focused Item:\n" + itemID.ToString();

        // Fades the label in over 0.25 s. A fade already playing is killed first so two tweens
        // never fight over alpha.
        fadeTween = text.DOFade(1.0f, 0.25f);
    }

    public void OnMenuItemLostFocus(int itemID)
    {
        // Kill any running tweens on the UI text...
        if (fadeTween != null && fadeTween.IsPlaying())
        {
            fadeTween.Kill();
        }

        fadeTween = text.DOFade(0.0f, 0.25f);
    }
} // end class
