/*
 * On-screen number pad whose buttons edit a public text string and end the session through OK,
 * while KeyboardText polls text and isActive each frame.
 */
using UnityEngine;

public class Keypad : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClip keyPressClip;

    private KeyboardText _owner;

    public string text = string.Empty;

    private bool _isActive = true;
    public bool isActive
    {
        get { return _isActive; }
    }

    public void NumberButtonPressed( int input )
    {
        // Play key pressed sound:
        audioSource.PlayOneShot( keyPressClip );
        // Appends the number's decimal digits, e.g. pressing 7 turns 12 into 127.
        this.text += input;
    }

    public void OkPressed()
    {
        // Play key pressed sound:
        audioSource.PlayOneShot( keyPressClip );
        // Never set back to true, so each keypad serves one session.
        _isActive = false;
    }

    public void BackspacePressed()
    {
        // Play key pressed sound:
        audioSource.PlayOneShot( keyPressClip );

        if( text.Length > 0 )
        {
            text = text.Substring( 0, text.Length - 1 );
        }
    }
}
