// Stand-in for DOTween's (DG.Tweening) DOTween and DOVirtual static classes: creates tweens and
// sequences and runs the playing ones each frame as one EngineLoop system ("DOTween").
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool registered;
        static System.Random random = new System.Random(7);

        /// <summary>
        /// All three arguments are ignored and nothing is returned in this stub, unlike DOTween,
        /// whose Init applies them and returns an IDOTweenInit.
        /// </summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { Register(); }

        public static Sequence Sequence() { return Add(new Sequence()); }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        { return Add(new TweenerCore<float>(getter, setter, endValue, duration, Plug.FloatLerp, Plug.FloatAdd)); }
        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        { return Add(new TweenerCore<Vector2>(getter, setter, endValue, duration, Vector2.LerpUnclamped, Plug.Vector2Add)); }
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        { return Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, Vector3.LerpUnclamped, Plug.Vector3Add)); }

        // Kills the playing tweens whose target is the given object; returns how many.
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                // Only a tween's target is compared here, so a tween is never killed by its id,
                // unlike DOTween, which matches ids as well as targets.
                if (!t.active || !Same(t.target, targetOrId)) continue;
                t.DoKill(complete);
                n++;
            }
            return n;
        }

        static bool Same(object a, object b) { return a != null && (ReferenceEquals(a, b) || (!(a is UnityEngine.Object) && a.Equals(b))); }

        // ---- the frame-loop system ----
        internal static T Add<T>(T t) where T : Tween
        {
            Register();
            tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        static void Register()
        {
            if (registered) return;
            registered = true;
            EngineLoop.RegisterSystem("DOTween", update: Update, reset: Reset);
        }

        static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !t.isPlaying || t.isSequenced) continue;
                if (t.TargetDestroyed) { t.KillInternal(); continue; }
                float dt = t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
                if (dt <= 0f) continue;
                t.Advance(dt);
            }
        }

        static void Reset()
        {
            foreach (Tween t in tweens.ToArray()) { t.active = false; t.isPlaying = false; t.OnKilled(); }
            tweens.Clear();
            registered = false;
            random = new System.Random(7);
        }

        // Shake directions come from a generator of DOTween's own, so shakes don't shift the game's random sequence.
        internal static float RandomRange(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence s = DOTween.Sequence();
            s.DoAppendInterval(delay);
            s.onStepComplete = callback;
            s.independentUpdate = ignoreTimeScale;
            return s;
        }
    }

    internal static class Plug
    {
        internal static readonly Func<float, float, float, float> FloatLerp = (a, b, t) => a + (b - a) * t;
        internal static readonly Func<float, float, float> FloatAdd = (a, b) => a + b;
        internal static readonly Func<Vector2, Vector2, Vector2> Vector2Add = (a, b) => a + b;
        internal static readonly Func<Vector3, Vector3, Vector3> Vector3Add = (a, b) => a + b;
        internal static readonly Func<Color, Color, float, Color> ColorLerp = (a, b, t) => a + (b - a) * t;
        internal static readonly Func<Color, Color, Color> ColorAdd = (a, b) => a + b;
    }
}
