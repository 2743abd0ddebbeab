using UnityEngine;

/// <summary>
/// Tracks the last time particles from each topping system struck this object.
/// </summary>
public class ToppingParticleCollisionListener : MonoBehaviour
{
    private GameObject[] particles;
    private float[] collisionTimes;

    void Start ()
    {
        particles = CatchUpGameController.GetToppingParticles();
        // Starts at -1 so nothing counts as colliding before the first hit.
        collisionTimes = new float[]{ -1.0f, -1.0f, -1.0f };
    }

    void OnParticleCollision(GameObject go)
    {
        for (int particleIndex = 0; particleIndex < 3; particleIndex++)
        {
            if (go == particles[particleIndex])
            {
                collisionTimes[particleIndex] = Time.time;
                break;
            }
        }
    }
    
    /// <summary>
    /// If this object is currently colliding with a squirt particle from the Topping object's particle system, this will return "True."
    /// </summary>
    /// <param name="topping">The Topping to check against.</param>
    public bool IsCollidingWithTopping(HotdogToppings topping)
    {
        // A hit within the last 0.1 s counts as ongoing contact, bridging gaps between particle
        // collisions.
        if (Mathf.Abs(Time.time - collisionTimes[(int)topping]) < 0.1f)
            return true;
        else return false;
    }
}
