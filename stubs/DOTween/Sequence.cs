// Stand-in for DOTween's (DG.Tweening) Sequence: tweens and callbacks placed on one timeline,
// played, looped (restart/yoyo) and rewound together; nested tweens start when the timeline reaches them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        internal sealed class Item { public double at; public Tween tween; public TweenCallback callback; }

        readonly List<Item> items = new List<Item>();
        List<Item> sorted;
        double lastInsertTime;
        double renderedPos = -1;   // internal time last shown in this loop; -1: nothing shown yet

        internal Sequence() { easeType = Ease.Linear; }

        bool CanAdd(string what)
        {
            if (active && !startupDone && !isSequenced) return true;
            Debug.LogWarning("DOTween: can't " + what + " a Sequence that has started, is nested or was killed");
            return false;
        }

        internal void DoInsert(double at, Tween t)
        {
            if (t == null || !CanAdd("add to")) return;
            if (!t.active || t.isSequenced || t == this) { Debug.LogError("DOTween: the tween added to a Sequence is killed or already nested"); return; }
            DOTween.Remove(t);
            t.sequenceParent = this;
            if (t.loops < 0) t.loops = 1;
            at += t.delay;
            t.delay = 0f;
            t.elapsedDelay = 0f;
            t.delayComplete = true;
            t.autoKill = false;
            t.isPlaying = true;
            items.Add(new Item { at = at, tween = t });
            double end = at + t.FullDuration;
            if (end > duration) duration = (float)end;
        }

        internal void DoAppend(Tween t) { if (t == null || !CanAdd("add to")) return; lastInsertTime = duration; DoInsert(duration, t); }
        internal void DoJoin(Tween t) { if (t == null || !CanAdd("add to")) return; DoInsert(lastInsertTime, t); }
        internal void DoInsertAt(float at, Tween t) { if (t == null || !CanAdd("add to")) return; lastInsertTime = at; DoInsert(at, t); }

        internal void DoInsertCallback(double at, TweenCallback callback)
        {
            if (callback == null || !CanAdd("add to")) return;
            items.Add(new Item { at = at, callback = callback });
            if (at > duration) duration = (float)at;
        }

        internal void DoAppendInterval(float interval) { if (CanAdd("add to")) duration += Math.Max(0f, interval); }

        internal override bool Startup()
        {
            sorted = items.OrderBy(i => i.at).ToList();
            return true;
        }

        internal override void Render(int prevLoops, double prevPos, bool wasComplete, UpdateMode mode)
        {
            bool callbacks = mode == UpdateMode.Update;
            int prevLoop = wasComplete ? Math.Max(0, loops - 1) : prevLoops;
            ShownLoop(out int newLoop, out double newPos);
            if (newLoop == prevLoop) { RenderLoop(newLoop, newPos, callbacks); return; }
            if (newLoop > prevLoop)
            {
                RenderLoop(prevLoop, duration, callbacks);
                for (int k = prevLoop + 1; k <= newLoop && active; k++)
                {
                    if (loopType != LoopType.Yoyo) { RenderInternal(0, false); renderedPos = -1; }
                    RenderLoop(k, k < newLoop ? duration : newPos, callbacks);
                }
                return;
            }
            RenderInternal(0, false);
            renderedPos = -1;
            RenderLoop(newLoop, newPos, false);
        }

        void RenderLoop(int loop, double pos, bool callbacks)
        {
            if (!active) return;
            // The sequence's easeType never shapes this position; DOTween eases a Sequence's whole
            // timeline with it.
            double to = loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - pos : pos;
            RenderInternal(to, callbacks);
        }

        // Moves the sequence's own timeline (one loop) from where it was shown to 'to'.
        void RenderInternal(double to, bool callbacks)
        {
            double from = renderedPos;
            UpdateMode mode = callbacks ? UpdateMode.Update : UpdateMode.Silent;
            if (to >= from)
            {
                foreach (Item i in sorted)
                {
                    if (!active) return;
                    if (i.callback != null)
                    {
                        if (callbacks && i.at > from && i.at <= to + Eps) Call(i.callback);
                        continue;
                    }
                    if (i.at > to + Eps) continue;
                    Tween t = i.tween;
                    double local = Math.Min(Math.Max(0, to - i.at), t.FullDuration);
                    if (t.startupDone && t.fullPosition == local && (t.isComplete || local < t.FullDuration)) continue;
                    t.GotoFull(local, mode);
                }
            }
            else
            {
                for (int n = sorted.Count - 1; n >= 0; n--)
                {
                    if (!active) return;
                    Item i = sorted[n];
                    if (i.callback != null)
                    {
                        if (callbacks && i.at < from && i.at >= to - Eps) Call(i.callback);
                        continue;
                    }
                    Tween t = i.tween;
                    if (!t.startupDone) continue;
                    double local = Math.Min(Math.Max(0, to - i.at), t.FullDuration);
                    if (local <= 0) { if (t.fullPosition > 0 || t.isComplete) t.RewindNested(); continue; }
                    if (t.fullPosition != local) t.GotoFull(local, mode);
                }
            }
            if (active) renderedPos = to;
        }

        internal override void RenderRewind()
        {
            if (sorted == null) return;
            RenderInternal(0, false);
            renderedPos = -1;
        }

        internal override void OnKilled()
        {
            foreach (Item i in items)
                if (i.tween != null) { i.tween.active = false; i.tween.isPlaying = false; i.tween.OnKilled(); }
        }
    }
}
