// Stand-in for the Unity engine's GameObject: components, active state, tag, layer, scene
// membership and the life-cycle calls that adding, activating and cloning bring.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keptOnLoad;
        internal bool isAsset;
        internal Scene sceneValue;
        Transform transformValue;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneValue = SceneManager.GetActiveScene();
            all.Add(this);
            bool rect = components.Contains(typeof(RectTransform));
            transformValue = rect ? new RectTransform() : new Transform();
            Attach(transformValue);
            foreach (Type t in components) if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        internal static GameObject NewAsset(string name)
        {
            var go = new GameObject(name);
            go.isAsset = true;
            return go;
        }

        internal static IEnumerable<GameObject> LiveObjects() { return all.Where(g => !g.destroyed && !g.IsAsset).ToList(); }
        internal static void ForgetAll() { all.Clear(); }
        internal static List<GameObject> AllRoots() { return all.Where(g => !g.destroyed && g.transform.parent == null).ToList(); }

        internal bool IsAsset { get { return transformValue.root.gameObject.isAsset; } }
        internal bool IsLive { get { return !destroyed && !IsAsset && activeInHierarchy; } }

        public Transform transform { get { return transformValue; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub, whereas Unity throws a UnityException when
        /// a tag that is not defined in the project is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// This stub stores any int, whereas Unity rejects a layer outside 0 to 31 with an error
        /// and leaves the layer unchanged.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get { return activeSelfValue && (transformValue.parent == null || transformValue.parent.gameObject.activeInHierarchy); }
        }
        public Scene scene { get { return transformValue.root.gameObject.keptOnLoad ? SceneManager.DontDestroyOnLoadScene : transformValue.root.gameObject.sceneValue; } }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool before = IsLiveIgnoringSelf() && activeSelfValue;
            activeSelfValue = value;
            bool after = IsLiveIgnoringSelf() && activeSelfValue;
            if (before != after) HierarchyActivationChanged(after);
        }

        bool IsLiveIgnoringSelf()
        {
            return !destroyed && !IsAsset && (transformValue.parent == null || transformValue.parent.gameObject.activeInHierarchy);
        }

        // Walks the hierarchy under this object after its effective activation changed.
        internal void HierarchyActivationChanged(bool nowActive)
        {
            var objects = new List<GameObject>();
            CollectActiveFollowers(this, objects);
            if (nowActive)
            {
                foreach (GameObject go in objects)
                    foreach (Component c in go.components.ToList())
                        if (c is MonoBehaviour mb && !mb.destroyed) mb.OnActivated();
                        else if (c is Behaviour b && !b.destroyed) b.LiveChanged(true);
            }
            else
            {
                foreach (GameObject go in objects)
                    foreach (Component c in go.components.ToList())
                        if (c is MonoBehaviour mb && !mb.destroyed) mb.OnDeactivated();
                        else if (c is Behaviour b && !b.destroyed) b.LiveChanged(false);
            }
        }

        static void CollectActiveFollowers(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelfValue) CollectActiveFollowers(child.gameObject, into);
        }

        // Runs Awake/OnEnable for a freshly built or cloned hierarchy that is live.
        internal void WakeHierarchy()
        {
            if (!IsLive) return;
            HierarchyActivationChanged(true);
        }

        internal void Attach(Component c)
        {
            c.gameObjectValue = this;
            c.name = name;
            components.Add(c);
        }

        internal void ReplaceTransform(Transform t)
        {
            int index = components.IndexOf(transformValue);
            components[index] = t;
            t.gameObjectValue = this;
            transformValue = t;
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (transformValue is RectTransform) return transformValue;
                var rt = new RectTransform();
                rt.TakeOver(transformValue);
                ReplaceTransform(rt);
                return rt;
            }
            // This stub honours only RequireComponent. Unity also refuses a second component of a
            // type marked DisallowMultipleComponent, but this stub adds it anyway.
            foreach (object attr in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var req = (RequireComponent)attr;
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            InitSerializedFields(c);
            Attach(c);
            if (c is MonoBehaviour mb && IsLive) mb.OnActivated();
            else if (c is Behaviour b && IsLive) b.LiveChanged(true);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return transformValue.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return transformValue.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return transformValue.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return transformValue.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToList())
                if (c is MonoBehaviour mb && !mb.destroyed)
                    received |= EngineLoop.CallMessage(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- destruction ----
        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (IsLive) HierarchyActivationChanged(false);
            DestroyHierarchy();
            if (transformValue.parent != null) transformValue.parent.children.Remove(transformValue);
            transformValue.parentValue = null;
        }

        void DestroyHierarchy()
        {
            foreach (Transform child in transformValue.children.ToList()) child.gameObject.DestroyHierarchy();
            foreach (Component c in components.ToList()) c.Remove(false);
            destroyed = true;
            all.Remove(this);
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (name.Contains("/"))
                {
                    string path = name.TrimStart('/');
                    if (go.transform.parent == null && path.StartsWith(go.name + "/"))
                    {
                        Transform t = go.transform.Find(path.Substring(go.name.Length + 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                }
                else if (go.name == name) return go;
            }
            return null;
        }

        // ---- cloning ----
        internal static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var clone = new GameObject(source.name);
            clone.isAsset = false;
            clone.activeSelfValue = source.activeSelfValue;
            clone.tag = source.tag;
            clone.layer = source.layer;
            map[source] = clone;
            if (source.transformValue is RectTransform srt)
            {
                var rt = new RectTransform();
                rt.TakeOver(clone.transformValue);
                clone.ReplaceTransform(rt);
                rt.CopyRectValues(srt);
            }
            Transform t = clone.transformValue;
            t.localPositionValue = source.transformValue.localPositionValue;
            t.localRotationValue = source.transformValue.localRotationValue;
            t.localScaleValue = source.transformValue.localScaleValue;
            map[source.transformValue] = t;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)copy).enabledValue = b.enabledValue;
                clone.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transformValue.children)
            {
                GameObject childClone = CloneHierarchy(child.gameObject, map);
                childClone.transformValue.parentValue = t;
                t.children.Add(childClone.transformValue);
            }
            return clone;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
