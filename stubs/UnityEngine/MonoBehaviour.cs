// Stand-in for the Unity engine's MonoBehaviour: the script life cycle (Awake, OnEnable, Start,
// OnDisable, OnDestroy), coroutines and Invoke, driven by EngineLoop.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool awakened, started, onEnableCalled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public bool useGUILayout { get; set; } = true;

        // The object became live (added, activated or instantiated active).
        internal void OnActivated()
        {
            if (!awakened)
            {
                awakened = true;
                EngineLoop.Register(this);
                EngineLoop.CallMessage(this, "Awake");
                if (destroyed || !gameObjectValue.IsLive) return;
            }
            if (enabledValue && !onEnableCalled)
            {
                onEnableCalled = true;
                EngineLoop.CallMessage(this, "OnEnable");
            }
        }

        internal void OnDeactivated()
        {
            if (onEnableCalled)
            {
                onEnableCalled = false;
                EngineLoop.CallMessage(this, "OnDisable");
            }
            StopAllCoroutines();
        }

        internal void EnabledChanged()
        {
            if (gameObjectValue == null || !gameObjectValue.IsLive) return;
            if (enabledValue) OnActivated();
            else if (onEnableCalled)
            {
                onEnableCalled = false;
                EngineLoop.CallMessage(this, "OnDisable");
            }
        }

        internal void Dispose(bool alone)
        {
            if (onEnableCalled)
            {
                onEnableCalled = false;
                EngineLoop.CallMessage(this, "OnDisable");
            }
            StopAllCoroutines();
            EngineLoop.CancelInvokes(this, null);
            if (awakened) EngineLoop.CallMessage(this, "OnDestroy");
            EngineLoop.Unregister(this);
        }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new System.NullReferenceException("routine is null");
            if (destroyed || gameObjectValue == null || !gameObjectValue.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            c.Advance();
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToList()) c.Stop(); }

        // ---- Invoke ----
        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
    }
}
