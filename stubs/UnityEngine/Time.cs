// Stand-in for the Unity engine's Time: game time advanced by EngineLoop one frame at a time
// (scaled by timeScale), with unscaled and "realtime" clocks that advance by the frame's length.
namespace UnityEngine
{
    public static class Time
    {
        static float scaledDelta, unscaledDelta;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float deltaTime { get { return inFixedTimeStep ? fixedDeltaTime : scaledDelta; } }
        public static float unscaledDeltaTime { get { return unscaledDelta; } }
        /// <summary>
        /// Unsmoothed here, unlike Unity: just this frame's scaled delta.
        /// </summary>
        public static float smoothDeltaTime { get { return scaledDelta; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        internal static bool inFixedTimeStep;
        static float levelLoadTime;

        internal static void BeginFrame(float frame)
        {
            frameCount++;
            unscaledDelta = frame;
            scaledDelta = frame * timeScale;
            time += scaledDelta;
            unscaledTime += frame;
            // Grows by the simulated frame, unlike Unity's real clock.
            realtimeSinceStartup += frame;
            fixedTime = time;
        }

        internal static void LevelLoaded() { levelLoadTime = time; }

        internal static void Reset()
        {
            time = unscaledTime = realtimeSinceStartup = fixedTime = levelLoadTime = 0f;
            scaledDelta = unscaledDelta = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
