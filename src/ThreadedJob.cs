using System.Collections;
using System.Threading;

/// <summary>
/// Runs ThreadFunction on a worker thread. WaitFor is a coroutine that yields a frame at a time
/// until the work is done and then calls OnFinished on the main thread.
/// </summary>
public class ThreadedJob
{
    private bool isDone = false;
    private readonly object handle = new object();
    private Thread thread = null;

    public bool IsDone
    {
        get
        {
            lock (handle)
            {
                return isDone;
            }
        }
    }

    public virtual void Start()
    {
        lock (handle)
        {
            isDone = false;
        }
        thread = new Thread(Run);
        // A background thread never keeps the app from quitting.
        thread.IsBackground = true;
        thread.Start();
    }

    public IEnumerator WaitFor()
    {
        while (!IsDone)
        {
            yield return null;
        }
        OnFinished();
    }

    /// <summary>
    /// Runs on the worker thread, so it must not touch Unity objects.
    /// </summary>
    protected virtual void ThreadFunction() { }

    protected virtual void OnFinished() { }

    private void Run()
    {
        try
        {
            ThreadFunction();
        }
        catch (System.Exception e)
        {
            // Logged as the engine logs a thread's exception; the job still ends, so WaitFor
            // never waits forever.
            UnityEngine.Debug.LogException(e);
        }

        lock (handle)
        {
            isDone = true;
        }
    }
}
