// Stand-in for the Unity engine's coroutine types: Coroutine and the yield instructions, resumed by
// EngineLoop at the points of the frame where the engine resumes them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, Frame, Seconds, EndOfFrame, FixedUpdate, Poll, Child }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal Wait wait;
        internal int readyFrame;
        internal float readyTime;
        internal IEnumerator poll;
        readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            owner.coroutines.Add(this);
            EngineLoop.coroutines.Add(this);
        }

        internal void Stop()
        {
            if (done) return;
            done = true;
            owner.coroutines.Remove(this);
            EngineLoop.coroutines.Remove(this);
        }

        // Runs the routine up to its next yield and decides when it resumes.
        internal void Advance()
        {
            while (!done)
            {
                bool more;
                try { more = routine.MoveNext(); }
                catch (Exception e) { EngineLoop.Report(e); more = false; }
                if (done) return;
                if (!more) { Finish(); return; }
                object y = routine.Current;
                if (y is WaitForSeconds ws) { wait = Wait.Seconds; readyTime = Time.time + ws.seconds; return; }
                if (y is WaitForEndOfFrame) { wait = Wait.EndOfFrame; return; }
                if (y is WaitForFixedUpdate) { wait = Wait.FixedUpdate; return; }
                if (y is Coroutine co)
                {
                    if (co.done) continue;
                    co.waiters.Add(this);
                    wait = Wait.Child;
                    return;
                }
                if (y is IEnumerator nested)
                {
                    if (nested is CustomYieldInstruction || y is AsyncOperation)
                    {
                        if (!nested.MoveNext()) continue;
                        poll = nested;
                        wait = Wait.Poll;
                        return;
                    }
                    var child = new Coroutine(owner, nested);
                    child.Advance();
                    if (child.done) continue;
                    child.waiters.Add(this);
                    wait = Wait.Child;
                    return;
                }
                wait = Wait.Frame;
                readyFrame = Time.frameCount + 1;
                return;
            }
        }

        void Finish()
        {
            Stop();
            foreach (Coroutine w in waiters.ToArray()) if (!w.done && w.wait == Wait.Child) w.Advance();
            waiters.Clear();
        }

        // Called once a frame in the coroutine phase.
        internal void Tick()
        {
            if (done) return;
            switch (wait)
            {
                case Wait.Frame: if (Time.frameCount >= readyFrame) Advance(); break;
                case Wait.Seconds: if (Time.time >= readyTime) Advance(); break;
                case Wait.Poll:
                    bool keep;
                    try { keep = poll.MoveNext(); } catch (Exception e) { EngineLoop.Report(e); keep = false; }
                    if (!keep) Advance();
                    break;
            }
        }
    }

    /// <summary>
    /// Unity's AsyncOperation is not an IEnumerator and also has progress, priority and a completed
    /// event. This one is an enumerator whose MoveNext stays true until isDone, and a waiting
    /// coroutine polls it once a frame in Tick.
    /// </summary>
    public class AsyncOperation : YieldInstruction, IEnumerator
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return !isDone; }
        void IEnumerator.Reset() { }
    }
}
