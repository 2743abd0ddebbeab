// Stand-in for the Tasks the Firebase SDK returns, and the "Firebase" frame-loop system: every answer
// (task completion, value event, auth change) is delivered by the frame loop on a later frame, so the
// scripts' ContinueWith continuations run on the frame loop's thread, in a repeatable order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    // Stand-in only. Task.ContinueWith(action) with no options would queue the continuation on the thread
    // pool, so the calls return this Task subclass, whose ContinueWith(action) (hiding Task's; chosen by
    // the compiler for `call().ContinueWith(t => ...)`) runs the continuation synchronously on the thread
    // that completes the task: the frame loop. A continuation's exception goes to EngineLoop.Report.
    // (Through a variable typed Task, Task's own ContinueWith is used and runs on the thread pool.)
    public class FrameTask : Task
    {
        readonly Outcome outcome;

        internal FrameTask() : this(new Outcome()) { }
        FrameTask(Outcome o) : base(o.Get) { outcome = o; }

        public new Task ContinueWith(Action<Task> continuation)
        {
            return base.ContinueWith(t => FirebaseLoop.Guard(() => continuation(t)), CancellationToken.None,
                TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        internal void Complete() { RunSynchronously(TaskScheduler.Default); }
        internal void Fail(Exception error) { outcome.error = error; RunSynchronously(TaskScheduler.Default); }

        // Completed (or failed) by the frame loop on a later frame.
        internal static FrameTask Later(Exception error = null, bool needsServer = false)
        {
            var task = new FrameTask();
            FirebaseLoop.Later(() => { if (error != null) task.Fail(error); else task.Complete(); }, needsServer);
            return task;
        }

        sealed class Outcome
        {
            internal Exception error;
            internal void Get() { if (error != null) throw error; }
        }
    }

    // Stand-in only: the Task<T> counterpart of FrameTask.
    public class FrameTask<T> : Task<T>
    {
        readonly Outcome outcome;

        internal FrameTask() : this(new Outcome()) { }
        FrameTask(Outcome o) : base(o.Get) { outcome = o; }

        public new Task ContinueWith(Action<Task<T>> continuation)
        {
            return base.ContinueWith(t => FirebaseLoop.Guard(() => continuation(t)), CancellationToken.None,
                TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        internal void Complete(T value) { outcome.value = value; RunSynchronously(TaskScheduler.Default); }
        internal void Fail(Exception error) { outcome.error = error; RunSynchronously(TaskScheduler.Default); }

        internal static FrameTask<T> Later(Func<T> answer, bool needsServer = false)
        {
            var task = new FrameTask<T>();
            FirebaseLoop.Later(() =>
            {
                T value;
                try { value = answer(); }
                catch (Exception e) { task.Fail(e); return; }
                task.Complete(value);
            }, needsServer);
            return task;
        }

        internal static FrameTask<T> Failed(Exception error)
        {
            var task = new FrameTask<T>();
            FirebaseLoop.Later(() => task.Fail(error));
            return task;
        }

        sealed class Outcome
        {
            internal T value;
            internal Exception error;
            internal T Get() { if (error != null) throw error; return value; }
        }
    }

    // The "Firebase" engine system: runs queued work (completions, events) on the frame after it was
    // queued, in order; work that needs the database server waits while the database is offline.
    // Its reset clears all static state of the Firebase stand-in.
    internal static class FirebaseLoop
    {
        sealed class Item { internal int frame; internal bool needsServer; internal Action run; }
        static readonly List<Item> queue = new List<Item>();

        static FirebaseLoop() { EngineLoop.RegisterSystem("Firebase", Update, null, Reset); }

        internal static void Ensure() { }

        internal static void Later(Action run, bool needsServer = false)
        {
            queue.Add(new Item { frame = Time.frameCount, needsServer = needsServer, run = run });
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { EngineLoop.Report(e); }
        }

        static void Update()
        {
            Database.DbStore.PollQuit();
            foreach (Item item in queue.ToList())
            {
                if (item.frame >= Time.frameCount || !queue.Contains(item)) continue;
                if (item.needsServer && !Database.DbStore.online) continue;
                queue.Remove(item);
                Guard(item.run);
            }
        }

        static void Reset()
        {
            queue.Clear();
            Database.DbStore.Reset();
            Auth.FirebaseAuth.ResetAll();
            Analytics.FirebaseAnalytics.ResetAll();
        }
    }
}
