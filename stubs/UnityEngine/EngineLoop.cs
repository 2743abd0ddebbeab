// Stand-in only, not Unity API: the engine's frame loop for the host program and the tests. It
// steps frames (Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, end of frame, destroys,
// scene loads), holds the scene builders and prefabs the host registers, and resets the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        class Invocation { public MonoBehaviour owner; public string method; public float due; public float repeat; }
        class EngineSystem { public Action update, lateUpdate, fixedUpdate, reset; }

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, EngineSystem> systems = new Dictionary<string, EngineSystem>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static float fixedAccumulator;

        /// <summary>Game time of one frame, in seconds.</summary>
        public static float FrameDuration = 1f / 60f;

        /// <summary>Exceptions the scripts threw during the frame loop (the engine logs them and goes on).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Runs the builder when the scene of that name loads (the scene's objects).</summary>
        public static void RegisterScene(string sceneName, Action build) { sceneBuilders[sceneName] = build; }

        /// <summary>Makes Resources.Load(path) return this object (a prefab, a sprite, a data asset).</summary>
        public static void RegisterResource(string path, Object asset)
        {
            if (asset is GameObject go) MakeAsset(go);
            resources[path] = asset;
        }

        /// <summary>A new prefab root: not in any scene, no life cycle; Instantiate brings clones to life.</summary>
        public static GameObject NewPrefab(string path)
        {
            GameObject go = GameObject.NewAsset(path.Substring(path.LastIndexOf('/') + 1));
            resources[path] = go;
            return go;
        }

        static void MakeAsset(GameObject go)
        {
            if (go.isAsset) return;
            if (go.IsLive) go.HierarchyActivationChanged(false);
            go.transform.SetParent(null, false);
            go.isAsset = true;
        }

        /// <summary>Loads a scene at once, as the engine does with the first scene at launch.</summary>
        public static void StartScene(string sceneName) { SceneManager.LoadNow(sceneName); }

        /// <summary>A subsystem of a stand-in (tweens, networking, tasks) updated with the frames.</summary>
        public static void RegisterSystem(string name, Action update = null, Action lateUpdate = null, Action reset = null, Action fixedUpdate = null)
        {
            systems[name] = new EngineSystem { update = update, lateUpdate = lateUpdate, reset = reset, fixedUpdate = fixedUpdate };
        }

        public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Frame(); }

        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds - FrameDuration * 0.5f;
            while (Time.unscaledTime < end) Frame();
        }

        /// <summary>Steps frames until the condition holds; false if it did not within the time.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 60f)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!condition())
            {
                if (Time.unscaledTime >= end) return false;
                Frame();
            }
            return true;
        }

        /// <summary>Destroys every object and clears the engine's state, as a fresh launch.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.AllRoots()) go.DestroyNow();
            GameObject.ForgetAll();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            sceneBuilders.Clear();
            resources.Clear();
            Resources.ClearCache();
            foreach (EngineSystem s in systems.Values.ToList()) s.reset?.Invoke();
            Time.Reset();
            FrameDuration = 1f / 60f;
            fixedAccumulator = 0f;
            Random.InitState(0);
            SceneManager.Reset();
            PlayerPrefs.Reload();
            Application.Reset();
            ResetGameStatics();
            Errors.Clear();
        }

        // A fresh launch starts the scripts' static state anew, as the engine's domain reload does:
        // every static field of the game's types back to its initial value.
        static void ResetGameStatics() { ResetGameStatics(false); }

        // Only the holders of lazily made singletons (types whose static fields are all readonly): a new data folder
        // is a new device, so they start anew from it (Application.persistentDataPath).
        internal static void RestartGameSingletons() { ResetGameStatics(true); }

        static void ResetGameStatics(bool singletonHoldersOnly)
        {
            Assembly self = typeof(EngineLoop).Assembly;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm == self || asm == Assembly.GetEntryAssembly() || asm.IsDynamic) continue;
                AssemblyName[] refs = asm.GetReferencedAssemblies();
                if (!refs.Any(a => a.Name == self.GetName().Name) || refs.Any(a => a.Name.StartsWith("xunit"))) continue;
                foreach (Type type in asm.GetTypes())
                {
                    if (type.ContainsGenericParameters) continue;
                    FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsLiteral).ToArray();
                    if (fields.Length == 0 || (singletonHoldersOnly && !fields.All(f => f.IsInitOnly))) continue;
                    foreach (FieldInfo f in fields) if (!f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                    // A holder met for the first time has its initializer run now, once.
                    if (initialized.Add(type) && fields.All(f => f.IsInitOnly)) System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    else RerunTypeInitializer(type);
                }
            }
        }

        static readonly HashSet<Type> initialized = new HashSet<Type>();

        // Runs a type's static initializer again (its field initializers; a lazy singleton's holder makes a new
        // instance). ConstructorInfo.Invoke on a type initializer only makes sure it ran once, so it is called directly.
        internal static void RerunTypeInitializer(Type type)
        {
            ConstructorInfo cctor = type.TypeInitializer;
            if (cctor == null) return;
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            var rerun = new System.Reflection.Emit.DynamicMethod("rerun_cctor", null, Type.EmptyTypes, type.Module, true);
            System.Reflection.Emit.ILGenerator il = rerun.GetILGenerator();
            il.Emit(System.Reflection.Emit.OpCodes.Call, cctor);
            il.Emit(System.Reflection.Emit.OpCodes.Ret);
            try { ((Action)rerun.CreateDelegate(typeof(Action)))(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void Frame()
        {
            Time.BeginFrame(FrameDuration);
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedTimeStep = true;
                foreach (MonoBehaviour mb in Running()) CallMessage(mb, "FixedUpdate");
                foreach (EngineSystem s in systems.Values.ToList()) Guard(s.fixedUpdate);
                foreach (Coroutine c in coroutines.ToList()) if (c.wait == Coroutine.Wait.FixedUpdate && !c.done) c.Advance();
                Time.inFixedTimeStep = false;
            }
            foreach (MonoBehaviour mb in Running()) CallMessage(mb, "Update");
            RunInvokes();
            foreach (Coroutine c in coroutines.ToList()) if (!c.done && c.owner.gameObjectValue.activeInHierarchy) c.Tick();
            foreach (EngineSystem s in systems.Values.ToList()) Guard(s.update);
            foreach (MonoBehaviour mb in Running()) CallMessage(mb, "LateUpdate");
            foreach (EngineSystem s in systems.Values.ToList()) Guard(s.lateUpdate);
            foreach (Coroutine c in coroutines.ToList()) if (c.wait == Coroutine.Wait.EndOfFrame && !c.done) c.Advance();
            RunDestroys();
            SceneManager.LoadPending();
        }

        static void Guard(Action a)
        {
            if (a == null) return;
            try { a(); } catch (Exception e) { Report(e); }
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in behaviours.ToList())
                {
                    if (mb.started || mb.destroyed || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    any = true;
                    object result = CallMessage(mb, "Start", null, out bool _);
                    if (result is System.Collections.IEnumerator routine && !mb.destroyed) mb.StartCoroutine(routine);
                }
            }
        }

        static IEnumerable<MonoBehaviour> Running()
        {
            return behaviours.ToList().Where(mb => mb.started && !mb.destroyed && mb.isActiveAndEnabled);
        }

        internal static void Register(MonoBehaviour mb) { behaviours.Add(mb); }
        internal static void Unregister(MonoBehaviour mb) { behaviours.Remove(mb); }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methodCache.TryGetValue((type, name, args), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            methodCache[(type, name, args)] = m;
            return m;
        }

        internal static void CallMessage(MonoBehaviour mb, string name) { CallMessage(mb, name, null, out bool _); }

        // SendMessage: a method of that name taking no argument or the one value.
        internal static bool CallMessage(MonoBehaviour mb, string name, object value)
        {
            CallMessage(mb, name, value, out bool found);
            return found;
        }

        internal static object CallMessage(MonoBehaviour mb, string name, object value, out bool found)
        {
            MethodInfo m = (value != null ? FindMethod(mb.GetType(), name, 1) : null) ?? FindMethod(mb.GetType(), name, 0) ?? FindMethod(mb.GetType(), name, 1);
            found = m != null;
            if (m == null) return null;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return null;
        }

        // A physics message: every script on the collider's object, then on its body's object if that
        // is another one (disabled scripts hear it too, as in the engine).
        internal static void SendToScripts(string message, object value, GameObject colliderObject, GameObject bodyObject)
        {
            List<Component> receivers = colliderObject.components.ToList();
            if (bodyObject != null && bodyObject != colliderObject) receivers.AddRange(bodyObject.components);
            foreach (Component c in receivers)
                if (c is MonoBehaviour mb && !mb.destroyed) CallMessage(mb, message, value);
        }

        public static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { owner = mb, method = method, due = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour mb, string method)
        {
            invokes.RemoveAll(i => i.owner == (object)mb && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToList().OrderBy(x => x.due))
            {
                if (!invokes.Contains(i) || Time.time < i.due) continue;
                if (i.repeat > 0f) i.due += i.repeat; else invokes.Remove(i);
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (FindMethod(i.owner.GetType(), i.method, 0) == null)
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else CallMessage(i.owner, i.method);
            }
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj.destroyScheduled && delay > 0f) return;
            obj.destroyScheduled = true;
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            foreach (var pair in pendingDestroys.ToList())
            {
                if (pair.Value > Time.time) continue;
                pendingDestroys.Remove(pair);
                if (!pair.Key.destroyed) pair.Key.DestroyNow();
            }
        }

        internal static void DestroyForSceneChange()
        {
            foreach (GameObject go in GameObject.AllRoots())
                if (!go.keptOnLoad && !go.isAsset) go.DestroyNow();
        }
    }
}
