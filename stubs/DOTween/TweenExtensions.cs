// Stand-in for DOTween's (DG.Tweening) TweenSettingsExtensions and TweenExtensions: the chained
// settings and callbacks of a tween, the Sequence builders, and the controls of a created tween.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && !t.isSequenced) { t.easeType = ease; t.easeOvershoot = 1.70158f; t.easePeriod = 0f; }
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            if (t != null && !t.isSequenced) { t.easeType = ease; t.easeOvershoot = overshoot; t.easePeriod = 0f; }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t == null || t.Locked) return t;
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || t.Locked) return t;
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t == null || t.Locked) return t;
            t.delay = delay < 0f ? 0f : delay;
            t.elapsedDelay = 0f;
            t.delayComplete = t.delay <= 0f;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween { return SetRelative(t, true); }
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            if (t != null && !t.Locked && !t.startupDone && !t.isFrom) t.isRelative = isRelative;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null) t.target = target; return t; }

        // From(): the target jumps to the given value now and the tween brings it back to the current one.
        public static T From<T>(this T t) where T : Tweener { return From(t, false); }
        public static T From<T>(this T t, bool isRelative) where T : Tweener
        {
            if (t != null && t.active) t.ApplyFrom(isRelative || t.isRelative);
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }

        // ---- Sequence builders ----
        public static Sequence Append(this Sequence s, Tween t) { s?.DoAppend(t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s?.DoJoin(t); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s?.DoInsertAt(atPosition, t); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s?.DoInsertCallback(s.duration, callback); return s; }
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) { s?.DoInsertCallback(atPosition < 0f ? 0f : atPosition, callback); return s; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { t?.DoPlay(); return t; }
        public static T Pause<T>(this T t) where T : Tween { t?.DoPause(); return t; }
        /// <summary>
        /// DOTween's Restart also takes a changeDelayTo argument that sets a new delay before
        /// restarting. This stub has no such argument, so the tween keeps its current delay.
        /// </summary>
        public static void Restart(this Tween t, bool includeDelay = true) { if (t == null || !t.active || t.isSequenced) return; t.DoRewind(includeDelay); t.isPlaying = true; }
        public static void Rewind(this Tween t, bool includeDelay = true) { t?.DoRewind(includeDelay); }
        public static void Goto(this Tween t, float to, bool andPlay = false) { t?.DoGoto(to, andPlay); }
        public static void Kill(this Tween t, bool complete = false) { t?.DoKill(complete); }

        public static bool IsPlaying(this Tween t) { return t != null && t.active && t.isPlaying; }
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0f;
            if (!includeLoops) return t.duration;
            return t.loops < 0 ? Mathf.Infinity : t.duration * t.loops;
        }
    }
}
