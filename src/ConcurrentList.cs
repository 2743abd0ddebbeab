using System.Collections.Generic;

/// <summary>
/// A list that may be used from several threads: every call takes the same lock. A loop over the
/// indexer is still only safe while no other thread removes items.
/// </summary>
public class ConcurrentList<T>
{
    private readonly List<T> items = new List<T>();
    private readonly object listLock = new object();

    public int Count
    {
        get
        {
            lock (listLock)
            {
                return items.Count;
            }
        }
    }

    public T this[int index]
    {
        get
        {
            lock (listLock)
            {
                return items[index];
            }
        }
    }

    public void Add(T item)
    {
        lock (listLock)
        {
            items.Add(item);
        }
    }

    public bool Remove(T item)
    {
        lock (listLock)
        {
            return items.Remove(item);
        }
    }

    public void Clear()
    {
        lock (listLock)
        {
            items.Clear();
        }
    }

    public int IndexOf(T item)
    {
        lock (listLock)
        {
            return items.IndexOf(item);
        }
    }

    public void Sort(IComparer<T> comparer)
    {
        lock (listLock)
        {
            items.Sort(comparer);
        }
    }
}
