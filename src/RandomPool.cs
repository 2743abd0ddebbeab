using System;
using System.Collections.Generic;

/// <summary>
/// Hands out each number from 0 to size - 1 once, in random order, drawn with UnityEngine.Random so
/// a seeded round repeats. Callers refill it when it is empty; drawing from an empty pool throws.
/// </summary>
public class RandomPool
{
    private readonly int size;
    private readonly List<int> remaining;

    public RandomPool(int size)
    {
        this.size = size;
        remaining = new List<int>(size);
        Refill();
    }

    public int GetRandomNumber()
    {
        if (remaining.Count == 0)
        {
            throw new InvalidOperationException("RandomPool is empty; call Refill first.");
        }

        int index = UnityEngine.Random.Range(0, remaining.Count);
        int number = remaining[index];
        // The last number takes the drawn one's place, so removing never shifts the list.
        remaining[index] = remaining[remaining.Count - 1];
        remaining.RemoveAt(remaining.Count - 1);
        return number;
    }

    public bool IsEmpty()
    {
        return remaining.Count == 0;
    }

    /// <summary>
    /// Puts every number back, including any not yet drawn.
    /// </summary>
    public void Refill()
    {
        remaining.Clear();
        for (int i = 0; i < size; i++)
        {
            remaining.Add(i);
        }
    }
}
