/*
 * Each frame while the shared static switch is on, an Escape press (also the Android back button)
 * fires an inspector-assigned event; QuitApplication can serve as its target.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class AndroidBackButton : MonoBehaviour
{
    [Serializable]
    public class EscapePressedEvent : UnityEvent
    {
    }

    /// <summary>
    /// Static, so setting it false silences every instance at once.
    /// </summary>
    public static bool invokeEvent = true;

    public EscapePressedEvent _onEscapeClicked;

    void Update()
    {
        if( invokeEvent && Input.GetKeyDown( KeyCode.Escape ) )
        {
            _onEscapeClicked.Invoke();
        }
    }

    public void QuitApplication()
    {
        Debug.Log( "Quit by ESC/Android Back Button" );
            
        Application.Quit();
    }
}
