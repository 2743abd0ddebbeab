// Stand-in for the Unity engine's Component and Behaviour: the parts attached to a GameObject,
// with lookups forwarded to their object and Behaviour.enabled driving OnEnable/OnDisable.
using System;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject gameObjectValue;

        public GameObject gameObject { get { return gameObjectValue; } }
        public Transform transform { get { return gameObjectValue?.transform; } }
        public override string name { get { return gameObjectValue != null ? gameObjectValue.name : base.name; } set { if (gameObjectValue != null) gameObjectValue.name = value; else base.name = value; } }
        public string tag { get { return gameObjectValue.tag; } set { gameObjectValue.tag = value; } }

        public bool CompareTag(string tag) { return gameObjectValue.CompareTag(tag); }
        public T GetComponent<T>() { return gameObjectValue.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObjectValue.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return transform.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }
        public void SendMessage(string methodName) { gameObjectValue.SendMessage(methodName); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is Transform) { gameObjectValue.DestroyNow(); return; }
            Remove(true);
        }

        // Detaches and destroys this component; OnDisable/OnDestroy as the engine calls them.
        internal virtual void Remove(bool alone)
        {
            if (destroyed) return;
            if (this is MonoBehaviour mb) mb.Dispose(alone);
            destroyed = true;
            if (alone) gameObjectValue.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (this is MonoBehaviour mb) mb.EnabledChanged();
                else EnabledChanged();
            }
        }

        protected virtual void EnabledChanged() { }

        // Hook for engine components that are not scripts (an AudioSource's playOnAwake): their object became live or stopped being live.
        internal virtual void LiveChanged(bool live) { }

        public bool isActiveAndEnabled { get { return enabledValue && gameObjectValue != null && gameObjectValue.IsLive; } }
    }
}
