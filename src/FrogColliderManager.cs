/*
 * Maps the instance ID of each of a frog's colliders to that frog, so trigger callbacks that
 * receive only a Collider can find the frog that owns it. Frogs register and unregister their
 * colliders through static methods that forward to the single live instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class FrogColliderManager : MonoBehaviour
{
    private static FrogColliderManager instance = null;
    private Dictionary<int, FrogProjectile> colliderIDToFrogMap;

    private void Awake()
    {
        instance = this;
        colliderIDToFrogMap = new Dictionary<int, FrogProjectile>();
    }

    public static void RegisterFrog(FrogProjectile frog, Collider[] colliders)
    {
        if (instance != null)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                // Dictionary.Add throws if the same collider is registered twice without being
                // unregistered in between.
                instance.colliderIDToFrogMap.Add(colliders[i].GetInstanceID(), frog);
            }
        }
    }

    public static void UnregisterFrog(FrogProjectile frog, Collider[] colliders)
    {
        if (instance != null)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                instance.colliderIDToFrogMap.Remove(colliders[i].GetInstanceID());
            }
        }
    }

    public static FrogProjectile GetFrog(Collider collider)
    {
        FrogProjectile frog = null;
        if (instance != null)
        {
            instance.colliderIDToFrogMap.TryGetValue(collider.GetInstanceID(), out frog);
        }
        // Null when there is no manager or when the collider belongs to no registered frog.
        return frog;
    }

    private void OnDestroy()
    {
        instance.colliderIDToFrogMap.Clear();
        instance = null;
    }
}
