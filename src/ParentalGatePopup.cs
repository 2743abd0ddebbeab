/*
 * Popup that asks for a four-digit birth year and reports to its ParentalGate whether the age is
 * between 13 and 120 inclusive. Init must be called after instantiation to set the owner and
 * register for the back button. A failure plays an animation and reports after a delay, a pass
 * reports at once, and closing or pressing back reports a close instead.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ParentalGatePopup : MonoBehaviour, IAndroidBackButtonHandler
{
    [Serializable]
    public class FailedAgeVerificationEvent : UnityEvent
    {
    }

    public Animator windowAnimator;
    public float delayForFailAnimation;

    public KeyboardText yearOfBirthText;
    public Button okButton;
    public FailedAgeVerificationEvent _onFailedAgeVerification;

    private ParentalGate _owner;

    public void Init( ParentalGate owner )
    {
        // On touch screens the Keypad supplies its own OK button, so this one is hidden.
        okButton.gameObject.SetActive( !TouchScreenKeyboard.isSupported );

        _owner = owner;
        AndroidBackButtonListener.NotifyMe( this );
    }

    public void OnInputCompleted( string input )
    {
        yearOfBirthText.StopTypeRoutine();

        bool isOldEnough = false;
        if( input != null && input.Length == 4 )
        {
            int year;
            bool success = int.TryParse( input, out year );
            if( success )
            {
                // Only calendar years are compared, e.g. a difference of 12 fails and 13 passes
                // regardless of birthday.
                int age = DateTime.Today.Year - year;
                Debug.Log( "age: " + age );
                isOldEnough = age >= 13 && age <= 120;
            }
            else
            {
                Debug.Log( "fail int.parse: " + input );
            }
        }
        else
        {
            Debug.Log( "fail length: " + input );
        }

        if( !isOldEnough )
        {
            _onFailedAgeVerification.Invoke();
            StartCoroutine( FailAndCloseRoutine( isOldEnough ) );
        }
        else
        {
            _owner.OnParentalGateResponse( isOldEnough );
            Destroy( gameObject );
        }
    }

    public IEnumerator FailAndCloseRoutine( bool isValid )
    {
        windowAnimator.SetTrigger( "Fail" );
        yield return new WaitForSeconds( delayForFailAnimation );

        _owner.OnParentalGateResponse( isValid );
        Destroy( gameObject );
    }

    public void OnOkButton()
    {
        yearOfBirthText.StopTypeRoutine();

        // OnInputCompleted calls StopTypeRoutine again; the second call does nothing because the
        // session handle is already null.
        OnInputCompleted( yearOfBirthText.CurrentResultString );
    }

    public void OnClosePopup()
    {
        _owner.OnParentalGateClosed();
        Destroy( gameObject );
    }

    public void HandleAndroidBackButton()
    {
        OnClosePopup();
    }

    private void OnDestroy()
    {
        AndroidBackButtonListener.RemoveMe( this );
    }
}
