// Stand-in for the Unity engine's EventSystem (UnityEngine.EventSystems): the current system and the selected
// object, with select/deselect really sent to the handlers. No input routing: the host/test (or PointerEvents)
// delivers pointer events. A scene without one gets one on first use (kept across scene loads).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unlike Unity's EventSystem, this stub reads no input and runs no input modules. It only
    /// keeps the static list of systems and the current selection.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        static bool registered;

        GameObject m_CurrentSelected;
        bool m_SelectionGuard;

        public static EventSystem current
        {
            // When no EventSystem is registered, this stub makes one on a new DontDestroyOnLoad
            // GameObject and returns it, whereas Unity returns null.
            get
            {
                Register();
                systems.RemoveAll(s => s == null);
                if (systems.Count == 0)
                {
                    var go = new GameObject("EventSystem");
                    DontDestroyOnLoad(go);
                    EventSystem es = go.AddComponent<EventSystem>();
                    if (!systems.Contains(es)) systems.Insert(0, es);
                }
                return systems[0];
            }
            set
            {
                Register();
                if (value == null) return;
                systems.Remove(value);
                systems.Insert(0, value);
            }
        }

        static void Register()
        {
            if (registered) return;
            registered = true;
            EngineLoop.RegisterSystem("EventSystem", reset: () => systems.Clear());
        }

        public int pixelDragThreshold { get; set; } = 10;
        public bool sendNavigationEvents { get; set; } = true;
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public bool alreadySelecting { get { return m_SelectionGuard; } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                PointerEvents.Execute<IDeselectHandler>(m_CurrentSelected, h => h.OnDeselect(pointer));
                m_CurrentSelected = selected;
                PointerEvents.Execute<ISelectHandler>(m_CurrentSelected, h => h.OnSelect(pointer));
            }
            finally { m_SelectionGuard = false; }
        }

        protected override void OnEnable()
        {
            Register();
            if (!systems.Contains(this)) systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
        }

        public override string ToString() { return "<b>Selected:</b>" + currentSelectedGameObject; }
    }
}
