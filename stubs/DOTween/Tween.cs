// Stand-in for DOTween's (DG.Tweening) Tween and Tweener: a tween's settings, its timeline (delay,
// duration, loops) and callbacks, advanced by the DOTween frame-loop system.
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal enum UpdateMode { Update, Goto, Silent }

    public abstract class Tween
    {
        internal const double Eps = 1e-5;

        // settings
        internal object target;
        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal float easeOvershoot = 1.70158f, easePeriod;
        internal bool autoKill = true, independentUpdate, isRelative, isFrom;
        internal TweenCallback onUpdate, onStepComplete, onComplete;

        // state
        internal bool active = true, isPlaying = true, delayComplete = true, startupDone, playedOnce, isComplete;
        internal float elapsedDelay;
        internal double fullPosition, position;
        internal int completedLoops;
        internal Sequence sequenceParent;

        internal bool isSequenced { get { return sequenceParent != null; } }
        internal double FullDuration { get { return loops < 0 ? double.PositiveInfinity : (double)duration * loops; } }
        internal bool Locked { get { return isSequenced || playedOnce; } }

        internal abstract bool Startup();
        // Shows the tween at its current state (completedLoops, position, isComplete), coming from the previous one.
        internal abstract void Render(int prevLoops, double prevPos, bool wasComplete, UpdateMode mode);
        // Shows the tween at its very start, without callbacks.
        internal abstract void RenderRewind();

        internal bool DoStartup()
        {
            if (startupDone) return true;
            startupDone = true;
            try
            {
                if (Startup()) return true;
            }
            catch (Exception e)
            {
                if (!TargetDestroyed) EngineLoop.Report(e);
            }
            KillInternal();
            return false;
        }

        internal bool TargetDestroyed { get { return target is UnityEngine.Object o && o == null; } }

        internal void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); } catch (Exception e) { EngineLoop.Report(e); }
        }

        // Runs a setter; a failing one (its target gone) kills the tween, as DOTween's safe mode does.
        internal void SafeSet(Action set)
        {
            if (TargetDestroyed) return;
            try { set(); }
            catch (Exception e)
            {
                if (!TargetDestroyed) EngineLoop.Report(e);
                if (!isSequenced) KillInternal();
            }
        }

        // Advances a top-level tween by one frame's time.
        internal void Advance(float dt)
        {
            if (!delayComplete)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay - Eps) return;
                dt = elapsedDelay - delay;
                if (dt < 0f) dt = 0f;
                elapsedDelay = delay;
                delayComplete = true;
            }
            GotoFull(fullPosition + dt, UpdateMode.Update);
            AfterMove();
        }

        internal void AfterMove()
        {
            if (!active || !isComplete || isSequenced) return;
            if (autoKill) KillInternal();
            else isPlaying = false;
        }

        // Moves to a position on the whole timeline (all loops, no delay), firing what is passed.
        internal void GotoFull(double to, UpdateMode mode)
        {
            if (!active || !DoStartup()) return;
            if (mode == UpdateMode.Update) playedOnce = true;
            if (to < 0) to = 0;
            int prevLoops = completedLoops;
            double prevPos = position;
            bool wasComplete = isComplete;
            double full = FullDuration;
            if (to >= full - Eps)
            {
                to = full;
                completedLoops = loops;
                position = duration;
                isComplete = true;
            }
            else
            {
                int k = duration > 0 ? (int)Math.Floor((to + Eps) / duration) : 0;
                double p = to - (double)k * duration;
                completedLoops = k;
                position = p < 0 ? 0 : p;
                isComplete = false;
            }
            fullPosition = to;
            Render(prevLoops, prevPos, wasComplete, mode);
            if (!active || mode == UpdateMode.Silent) return;
            Call(onUpdate);
            if (!active) return;
            if (mode == UpdateMode.Update)
                for (int i = prevLoops; i < completedLoops && active; i++) Call(onStepComplete);
            if (!active) return;
            if (isComplete && !wasComplete) Call(onComplete);
        }

        internal void KillInternal()
        {
            if (!active) return;
            active = false;
            isPlaying = false;
            DOTween.Remove(this);
            OnKilled();
        }

        internal virtual void OnKilled() { }

        // ---- controls (TweenExtensions) ----
        internal void DoPlay()
        {
            if (!active || isPlaying || isSequenced) return;
            if (isComplete) return;
            isPlaying = true;
        }

        internal void DoPause()
        {
            if (!active || !isPlaying || isSequenced) return;
            isPlaying = false;
        }

        internal void DoRewind(bool includeDelay)
        {
            if (!active || isSequenced) return;
            isPlaying = false;
            if (includeDelay) { elapsedDelay = 0f; delayComplete = delay <= 0f; }
            completedLoops = 0;
            position = 0;
            fullPosition = 0;
            isComplete = false;
            if (startupDone) RenderRewind();
        }

        // Back to the start inside a rewinding Sequence, without callbacks.
        internal void RewindNested()
        {
            completedLoops = 0;
            position = 0;
            fullPosition = 0;
            isComplete = false;
            RenderRewind();
        }

        internal void DoGoto(float to, bool andPlay)
        {
            if (!active || isSequenced) return;
            delayComplete = true;
            elapsedDelay = delay;
            GotoFull(to, UpdateMode.Goto);
            if (!active) return;
            isPlaying = andPlay && !isComplete;
            AfterMove();
        }

        internal void DoComplete()
        {
            if (!active || isSequenced || loops < 0) return;
            delayComplete = true;
            elapsedDelay = delay;
            if (!isComplete) GotoFull(FullDuration, UpdateMode.Goto);
            AfterMove();
        }

        internal void DoKill(bool complete)
        {
            if (!active) return;
            if (isSequenced) { Debug.LogWarning("DOTween: a tween nested in a Sequence can't be killed by itself"); return; }
            if (complete) { DoComplete(); if (!active) return; }
            KillInternal();
        }

        // Loop index and position in it that the current state shows.
        internal void ShownLoop(out int loop, out double pos)
        {
            if (isComplete) { loop = Math.Max(0, loops - 1); pos = duration; }
            else { loop = completedLoops; pos = position; }
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void ApplyFrom(bool relative);
    }

    // A tween of one value of type T from its start (read when the tween starts) to an end value.
    internal sealed class TweenerCore<T> : Tweener
    {
        internal readonly DOGetter<T> getter;
        internal readonly DOSetter<T> setter;
        internal T startValue, endValue;
        internal bool startValueSet;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        internal Func<T, T, T> adjustEnd;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration < 0f ? 0f : duration;
            this.lerp = lerp;
            this.add = add;
        }

        internal override bool Startup()
        {
            if (!startValueSet) startValue = getter();
            if (isRelative && !isFrom) endValue = add(startValue, endValue);
            if (adjustEnd != null) endValue = adjustEnd(startValue, endValue);
            return true;
        }

        // From(): jumps to the given value now and tweens back to the current one.
        internal override void ApplyFrom(bool relative)
        {
            if (Locked || isFrom) return;
            T current = getter();
            T from = relative ? add(current, endValue) : endValue;
            startValue = from;
            endValue = current;
            startValueSet = true;
            isFrom = true;
            SafeSet(() => setter(from));
        }

        internal override void Render(int prevLoops, double prevPos, bool wasComplete, UpdateMode mode)
        {
            ShownLoop(out int k, out double pos);
            bool backwards = loopType == LoopType.Yoyo && k % 2 == 1;
            double easePos = backwards ? duration - pos : pos;
            float e = easePos >= duration ? 1f : easePos <= 0 ? 0f : EaseManager.Evaluate(easeType, easePos, duration, easeOvershoot, easePeriod);
            T a = startValue, b = endValue;
            if (loopType == LoopType.Incremental && k > 0) { a = lerp(startValue, endValue, k); b = lerp(startValue, endValue, k + 1); }
            T v = e == 1f ? b : e == 0f ? a : lerp(a, b, e);
            SafeSet(() => setter(v));
        }

        internal override void RenderRewind() { SafeSet(() => setter(startValue)); }
    }

    // A tween through a list of offsets from the value read at its start, back to that value at
    // its end (punch and shake tweens). Each segment is eased with the tween's ease.
    internal sealed class OffsetPathTweener : Tweener
    {
        readonly Action capture;
        readonly Action<Vector3> apply;
        readonly Vector3[] offsets;

        internal OffsetPathTweener(Action capture, Action<Vector3> apply, Vector3[] offsets, float duration)
        {
            this.capture = capture;
            this.apply = apply;
            this.offsets = offsets;
            this.duration = duration < 0f ? 0f : duration;
        }

        internal override bool Startup() { capture(); return true; }
        internal override void ApplyFrom(bool relative) { }

        internal override void Render(int prevLoops, double prevPos, bool wasComplete, UpdateMode mode)
        {
            ShownLoop(out int k, out double pos);
            if (loopType == LoopType.Yoyo && k % 2 == 1) pos = duration - pos;
            Vector3 v = Vector3.zero;
            if (pos > 0 && pos < duration && offsets.Length > 0)
            {
                // Every offset gets an equal share of the duration here. DOTween's punch tweens,
                // and its shake tweens that fade out, differ: each segment lasts longer than the
                // one before.
                double seg = duration / offsets.Length;
                int i = Math.Min((int)(pos / seg), offsets.Length - 1);
                Vector3 a = i == 0 ? Vector3.zero : offsets[i - 1];
                float e = EaseManager.Evaluate(easeType, pos - i * seg, seg, easeOvershoot, easePeriod);
                v = Vector3.LerpUnclamped(a, offsets[i], e);
            }
            SafeSet(() => apply(v));
        }

        internal override void RenderRewind() { SafeSet(() => apply(Vector3.zero)); }
    }
}
