/*
 * Lets the user type a number into a UI Text with a blinking marker, and reports the finished
 * string through a UnityEvent. TypeNumberInput starts one coroutine at a time: on touch-screen
 * platforms it spawns an on-screen Keypad and reads its text until OK or Return, elsewhere it
 * reads hardware keystrokes until Return. Both paths trim to limitInputLength and mirror the value
 * into CurrentResultString every frame. At the end they fire the completed event and restore the
 * window position. StopTypeRoutine cancels a session without firing that event.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Text;
using System.Collections;

[RequireComponent(typeof(EventTrigger))]
[RequireComponent(typeof(Text))]
public class KeyboardText : MonoBehaviour
{
    [Serializable]
    public class CompletedKeyboardInputEvent : UnityEvent<string>{}

    [Serializable]
    public class CancelledKeyboardInputEvent : UnityEvent<string>{}

    /// <summary>
    /// Zero means no length limit; otherwise longer input is cut to this many characters.
    /// </summary>
    public int limitInputLength = 0;

    /// <summary>
    /// The window moved up by windowOffsetOnKeypadActive while the keypad is shown; its start
    /// position is recorded in Start.
    /// </summary>
    public RectTransform windowPositionTransform;
    public bool useInputMarker = true;
    public Color inputMarkerColor = Color.white;

    public Vector2 windowOffsetOnKeypadActive = new Vector2( 0f, 75f );

    private Vector2 _originalWindowAnchorPosition;
    /// <summary>
    /// Non-null while a typing session runs, which keeps a second session from starting.
    /// </summary>
    private Coroutine _typeRoutine;
    private Text _textComponent;
    private StringBuilder _builder;
    private string _inputMarkerText;
    private string _resultString;
    private Keypad _keypad;

    public CompletedKeyboardInputEvent _onInputCompleted;
    public CancelledKeyboardInputEvent _onInputCancelled;

    public string CurrentResultString
    {
        get { return _resultString; }
    }

    void Start()
    {
        _textComponent = GetComponent<Text>();

        if( useInputMarker )
        {
            // Builds a rich-text color tag around a bar character; when useInputMarker is false
            // this stays null and appending it adds nothing.
            _inputMarkerText = "<color=#" + ColorUtility.ToHtmlStringRGBA( inputMarkerColor ) + ">|</color>";
        }

        // Must run before any session, since both routines and StopTypeRoutine restore this saved
        // position.
        _originalWindowAnchorPosition = windowPositionTransform.anchoredPosition;
    }

    public void TypeNumberInput( bool clearTextOnStart = false )
    {
        // A call during a running session is ignored.
        if( _typeRoutine == null )
        {
            string input = null;
            if( clearTextOnStart )
            {
                input = string.Empty;
            }
            else
            {
                input = _textComponent.text;
            }

            // Go through Keypad on iOS (first check on Android and Uwp)
            if( TouchScreenKeyboard.isSupported )
            {
                // Add keypad gameobject for numpad
                if( _keypad == null )
                {
                    // The keypad is destroyed at the end of each session, so a new one is loaded
                    // from the Resources prefab named Keypad each time.
                    _keypad = Instantiate( Resources.Load<Keypad>( "Keypad" ) );
                }

                // Make the input window jump above the keypad
                windowPositionTransform.anchoredPosition = _originalWindowAnchorPosition + windowOffsetOnKeypadActive;

                _typeRoutine = StartCoroutine( KeypadInputRoutine( input ) );
            }
            else // do normal input for other platforms in the editor
            {
                _typeRoutine = StartCoroutine( KeyboardInputRoutine( input ) );
            }
        }
    }

    public void StopTypeRoutine()
    {
        if( _typeRoutine != null )
        {
            // Stops the session without invoking _onInputCompleted, so a cancel produces no
            // completion event.
            StopCoroutine( _typeRoutine );
            _typeRoutine = null;

            if( _keypad != null )
            {
                Destroy( _keypad.gameObject );
            }
            windowPositionTransform.anchoredPosition = _originalWindowAnchorPosition; // Reset window position when keypad removed
        }
    }

    private IEnumerator KeypadInputRoutine( string input )
    {
        float elapsedTime = 0f;
        bool hasInputMarker = false;

        // Seeds the keypad with the starting text so its buttons edit it in place.
        _keypad.text = input;

        // Ends when the keypad's OK button clears isActive, or on Return below.
        while( _keypad.isActive )
        {
            if( Input.GetKeyDown( KeyCode.Return ) ) // Determining when to quit:
            {
                break;
            }
            else if( Input.GetKeyDown( KeyCode.Backspace ) ) // Android doesn't seem to get this in input state
            {
                if( _keypad.text.Length > 0 )
                {
                    _keypad.text = _keypad.text.Remove(_keypad.text.Length - 1);
                }
            }
            else if( Input.inputString != null && Input.inputString.Length > 0 ) // Input:
            {
                _keypad.text += Input.inputString;
            }

            // E.g. a limit of 4 turns 12345 into 1234.
            if( limitInputLength != 0 && _keypad.text.Length > limitInputLength )
            {
                _keypad.text = _keypad.text.Remove(limitInputLength);
            }

            _resultString = _keypad.text;

            // The marker toggles after each half second of accumulated frame time, so one on-off
            // cycle takes about a second.
            if( elapsedTime > 0.5f )
            {
                elapsedTime = 0f;
                hasInputMarker = !hasInputMarker;
            }

            if( hasInputMarker )
            {
                _textComponent.text = _resultString + _inputMarkerText;
            }
            else
            {
                _textComponent.text = _resultString;
            }

            elapsedTime += Time.deltaTime;

            yield return null;
        }

        _textComponent.text = _resultString; // There's a bug where keypress enter would pass enter to input component...
        _onInputCompleted.Invoke( _resultString );

        Destroy(_keypad.gameObject);
        windowPositionTransform.anchoredPosition = _originalWindowAnchorPosition; // Reset window position when keypad removed
        _typeRoutine = null;
    }

    private IEnumerator KeyboardInputRoutine(string inputValue)
    {
        float elapsedTime = 0f;
        bool hasInputMarker = false;

        string input = inputValue;

        // Ends only on Return; each frame either removes the last character on Backspace or
        // appends whatever Input.inputString holds.
        while (!Input.GetKeyDown(KeyCode.Return))
        {
            // Backspace
            if( Input.GetKeyDown(KeyCode.Backspace) )
            {
                if( input.Length > 0 )
                {
                    input = input.Remove( input.Length - 1 );
                }
            }
            // Input
            else if( Input.inputString != null && Input.inputString.Length > 0 )
            {
                input += Input.inputString;
            }

            if( limitInputLength != 0 && input.Length > limitInputLength )
            {
                input = input.Remove( limitInputLength );
            }

            _resultString = input;

            if( elapsedTime > 0.5f )
            {
                // Reset timer
                elapsedTime = 0f;

                hasInputMarker = !hasInputMarker;
            }

            if( hasInputMarker )
            {
                _textComponent.text = _resultString + _inputMarkerText;
            }
            else
            {
                _textComponent.text = _resultString;
            }

            elapsedTime += Time.deltaTime;

            yield return null;
        }

        _textComponent.text = _resultString; // There's a bug where keypress enter would pass enter to input component...
        _onInputCompleted.Invoke( _resultString );

        windowPositionTransform.anchoredPosition = _originalWindowAnchorPosition; // Reset window position when keypad removed
        _typeRoutine = null;
    }

    /// <summary>
    /// Removes a keypad still on screen when this component goes away mid-session.
    /// </summary>
    void OnDestroy()
    {
        if( _keypad != null )
        {
            Destroy( _keypad.gameObject );
        }
    }
}
