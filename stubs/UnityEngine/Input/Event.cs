// Stand-in for the Unity engine's IMGUI Event (UnityEngine): the current GUI event and its type. Nothing calls
// OnGUI in the stand-in; Event.current is a Layout event unless the host/test sets one.
namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8,
        DragUpdated = 9, DragPerform = 10, Ignore = 11, Used = 12, ValidateCommand = 13, ExecuteCommand = 14, DragExited = 15,
        ContextClick = 16, MouseEnterWindow = 20, MouseLeaveWindow = 21
    }

    public sealed class Event
    {
        static Event currentEvent;

        public Event() { type = EventType.Layout; }

        public static Event current { get { return currentEvent ?? (currentEvent = new Event()); } set { currentEvent = value; } }

        public EventType type { get; set; }
        public bool isMouse
        {
            get
            {
                return type == EventType.MouseMove || type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseDrag
                    || type == EventType.ContextClick || type == EventType.MouseEnterWindow || type == EventType.MouseLeaveWindow;
            }
        }
    }
}
