/*
 * Reads IMGUI mouse events in OnGUI and routes down, drag and up events to their own handlers;
 * only the press handler acts, setting dragBegun on the first press.
 */
using UnityEngine;

public class SwipeAnalyzer2 : MonoBehaviour
{
    private bool dragBegun = false;

    // Use this for initialization
    void Start()
    {

    }

    private void OnGUI()
    {
        // OnGUI also runs for layout, repaint and key events, so non-mouse events are filtered out
        // here.
        if (Event.current.isMouse)
        {
            switch (Event.current.type)
            {
                //Mouse down
                case EventType.MouseDown:
                    OnMouseDown(Event.current);
                    break;

                //Mouse dragged
                case EventType.MouseDrag:
                    OnMouseDrag(Event.current);
                    break;

                //Mouse up
                case EventType.MouseUp:
                    OnMouseUp(Event.current);
                    break;
            }
        }
    }

    private void OnMouseDown(Event currentEvent)
    {
        if (!dragBegun)
        {
            dragBegun = true;
        }
    }

    private void OnMouseDrag(Event currentEvent)
    {
    }

    private void OnMouseUp(Event currentEvent) 
    {
    }
}
