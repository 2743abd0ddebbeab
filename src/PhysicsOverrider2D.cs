/*
 * Replaces the global Physics2D solver settings with this component's values while it is enabled,
 * and puts the saved values back when it is disabled. Because these settings are global, they
 * affect every 2D body in the game during that time.
 */
using UnityEngine;

public class PhysicsOverrider2D : MonoBehaviour {

    private int originalVelocityIterations;
    private int originalPositionIterations;
    private float originalVelocityThreshold;
    private float originalMaxTranslationSpeed;
    public int velocityIterations = 8;
    public int positionIterations = 3;
    public float velocityThreshold = 1;
    public float maxTranslationSpeed = 100;

    private void OnEnable()
    {
        Debug.Log("Overriding Physics2D Settings");
        // Each original is read just before it is overwritten, so OnDisable restores the values
        // that were in effect at enable time.
        originalVelocityIterations = Physics2D.velocityIterations;
        Physics2D.velocityIterations = velocityIterations;
        originalPositionIterations = Physics2D.positionIterations;
        Physics2D.positionIterations = positionIterations;
        originalVelocityThreshold = Physics2D.velocityThreshold;
        Physics2D.velocityThreshold = velocityThreshold;
        originalMaxTranslationSpeed = Physics2D.maxTranslationSpeed;
        Physics2D.maxTranslationSpeed = maxTranslationSpeed;
    }

    private void OnDisable()
    {
        Debug.Log("Reverting Physics2D Settings");
        Physics2D.velocityIterations = originalVelocityIterations;
        Physics2D.positionIterations = originalPositionIterations;
        Physics2D.velocityThreshold = originalVelocityThreshold;
        Physics2D.maxTranslationSpeed = originalMaxTranslationSpeed;
    }
}
