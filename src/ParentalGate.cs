/*
 * Guards an action behind an age check: the first request opens a ParentalGatePopup, and a passing
 * answer sets a static flag so later requests on any instance invoke the unlocked event at once.
 * The flag is cleared when a gate is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ParentalGate : MonoBehaviour
{
    [Serializable]
    public class UnlockedParentalGateEvent : UnityEvent
    {
    }

    [Serializable]
    public class ClosedParentalGateEvent : UnityEvent
    {
    }

    private static bool _unlocked = false;

    public UnlockedParentalGateEvent _onUnlockedGate;
    public ClosedParentalGateEvent _onClosedGate;

    public void DoAgeVerification()
    {
        if( _unlocked )
        {
            _onUnlockedGate.Invoke();
        }
        else
        {
            ParentalGatePopup parentalGatePopup = Instantiate( Resources.Load<ParentalGatePopup>( "ParentalGatePopup" ) );
            parentalGatePopup.Init( this );
        }
    }

    public void OnParentalGateResponse( bool isSuccess )
    {
        var analyticsEventParams = new Dictionary<string, object>{{"success", isSuccess}};
        // Every answer is logged with its outcome; OnParentalGateClosed logs nothing.
        AnalyticsBase.AnalyticsEvent( "UsedParentalGate", analyticsEventParams );

        if( isSuccess )
        {
            _unlocked = true;
            Debug.Log( "unlocked gate" );
            _onUnlockedGate.Invoke();
        }
        else
        {
            Debug.Log( "closed gate" );
            _onClosedGate.Invoke();
        }
    }

    public void OnParentalGateClosed()
    {
        _onClosedGate.Invoke();
    }

    void OnDestroy()
    {
        // Clearing here limits the unlock to the lifetime of a gate, since the static flag would
        // otherwise persist across scenes.
        if( _unlocked )
        {
            _unlocked = false;
        }
    }
}
