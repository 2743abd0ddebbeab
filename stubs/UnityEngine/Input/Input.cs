// Stand-in for the Unity engine's Input (UnityEngine): the state the host/test sets (keys, mouse, tilt, typed
// text), read by the scripts. "Down"/"Up" states and inputString last exactly one frame (cleared after
// LateUpdate); touches that began or moved become stationary and ended ones are removed at the same point.
// Everything is cleared by EngineLoop.Reset.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
        public float pressure { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly List<Touch> touchList = new List<Touch>();
        static string typed = "";
        static bool? touchSupportedOverride;

        static Input() { EngineLoop.RegisterSystem("Input", lateUpdate: EndFrame, reset: ResetAll); }

        public static Vector3 mousePosition { get; private set; }
        /// <summary>Settable in the stand-in (the device tilt).</summary>
        public static Vector3 acceleration { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>Settable in the stand-in; by default true on the mobile platforms (Application.platform).</summary>
        public static bool touchSupported { get { return touchSupportedOverride ?? Application.isMobilePlatform; } set { touchSupportedOverride = value; } }
        public static string inputString { get { return typed; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static int touchCount { get { return touchList.Count; } }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }

        // ---- stand-in only: the host/test sets the state ----
        /// <summary>Presses a key: GetKeyDown true this frame.</summary>
        public static void SetKeyDown(KeyCode key) { held.Add(key); down.Add(key); }
        /// <summary>Releases a key.</summary>
        public static void SetKeyUp(KeyCode key) { held.Remove(key); up.Add(key); }
        /// <summary>Text typed this frame (Input.inputString).</summary>
        public static void SetInputString(string text) { typed = text ?? ""; }
        /// <summary>Presses a mouse button (0 left, 1 right, 2 middle), optionally moving the mouse there first.</summary>
        public static void SetMouseButtonDown(int button, Vector3? position = null) { if (position.HasValue) mousePosition = position.Value; SetKeyDown(KeyCode.Mouse0 + button); }
        public static void SetMouseButtonUp(int button, Vector3? position = null) { if (position.HasValue) mousePosition = position.Value; SetKeyUp(KeyCode.Mouse0 + button); }

        static void EndFrame()
        {
            down.Clear();
            up.Clear();
            typed = "";
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++)
            {
                Touch t = touchList[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                touchList[i] = t;
            }
        }

        static void ResetAll()
        {
            held.Clear();
            EndFrame();
            touchList.Clear();
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
            multiTouchEnabled = true;
            touchSupportedOverride = null;
        }
    }
}
