/*
 * Sends each Escape press to only the most recently registered back-button handler, so stacked
 * popups close top-first. A hidden listener object is created on first registration; handlers
 * register with NotifyMe and call RemoveMe when they go away.
 */
using System.Collections.Generic;
using UnityEngine;

public class AndroidBackButtonListener : MonoBehaviour
{
    private static AndroidBackButtonListener instance = null;

    private List<IAndroidBackButtonHandler> eventHandlers;

    /// <summary>
    /// Lazily creates the listener GameObject and its handler list on first access.
    /// </summary>
    private static AndroidBackButtonListener Listener
    {
        get {
            if( instance == null )
            {
                GameObject go = new GameObject( "AndroidBackButtonListener" );
                instance = go.AddComponent<AndroidBackButtonListener>();
                instance.Init();
            }
            return instance;
        }
    }

    private void Init()
    {
        eventHandlers = new List<IAndroidBackButtonHandler>();
    }

    private void Update()
    {
        // Only index 0 is called; e.g. after A then B register the list is [B, A], so B handles
        // the press.
        if( Input.GetKeyDown( KeyCode.Escape ) && eventHandlers.Count > 0)
        {
            eventHandlers[0].HandleAndroidBackButton();
        }
    }

    public static void NotifyMe( IAndroidBackButtonHandler handler )
    {
        // Remove callback if already added:
        if( Listener.eventHandlers.Contains( handler ) )
        {
            Listener.eventHandlers.Remove( handler );
        }

        // Always insert callback first in list to make sure top-most popup window gets first priority for back button
        Listener.eventHandlers.Insert( 0, handler );
    }

    public static void RemoveMe( IAndroidBackButtonHandler handler )
    {
        // Checking instance first avoids creating a listener just to remove a handler.
        if( instance != null && Listener.eventHandlers.Contains( handler ) )
        {
            Listener.eventHandlers.Remove( handler );
        }
    }
}
