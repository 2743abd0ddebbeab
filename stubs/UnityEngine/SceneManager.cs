// Stand-in for the Unity engine's scene management: a load destroys what isn't kept with
// DontDestroyOnLoad, makes the scene active, runs the builder the host registered for it (the
// scene's content) and raises sceneLoaded.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handleValue;
        internal string nameValue;
        public string name { get { return nameValue; } }
        public int handle { get { return handleValue; } }
        public bool IsValid() { return handleValue != 0; }
        public static bool operator ==(Scene a, Scene b) { return a.handleValue == b.handleValue; }
        public static bool operator !=(Scene a, Scene b) { return a.handleValue != b.handleValue; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return handleValue; }
    }

    public static class SceneManager
    {
        static int nextHandle = 1;
        static Scene active;
        static string pending;
        static readonly List<string> buildOrder = new List<string>();
        internal static readonly Scene DontDestroyOnLoadScene = new Scene { handleValue = -1, nameValue = "DontDestroyOnLoad" };

        static SceneManager() { Reset(); }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        /// <summary>
        /// The mode argument is ignored: every load here replaces the scene as Single does, unlike
        /// Unity, where Additive keeps the loaded scenes alongside the new one.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { pending = sceneName; }

        /// <summary>
        /// Build indices here are given in the order scene names are first seen, unlike Unity,
        /// which takes them from the build settings list.
        /// </summary>
        internal static int BuildIndex(string sceneName)
        {
            if (!buildOrder.Contains(sceneName)) buildOrder.Add(sceneName);
            return buildOrder.IndexOf(sceneName);
        }

        internal static void LoadPending()
        {
            if (pending == null) return;
            string sceneName = pending;
            pending = null;
            LoadNow(sceneName);
        }

        internal static void LoadNow(string sceneName)
        {
            Scene old = active;
            EngineLoop.DestroyForSceneChange();
            if (old.IsValid()) sceneUnloaded?.Invoke(old);
            active = new Scene { handleValue = nextHandle++, nameValue = sceneName };
            BuildIndex(sceneName);
            Time.LevelLoaded();
            activeSceneChanged?.Invoke(old, active);
            if (EngineLoop.sceneBuilders.TryGetValue(sceneName, out var build)) build();
            else Debug.LogWarning("Scene '" + sceneName + "' has no content registered with the stand-in.");
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            active = new Scene { handleValue = nextHandle++, nameValue = "" };
            pending = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}
