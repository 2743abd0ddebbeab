/*
 * A decoration that, once activated, flies horizontally from startPosition toward endPosition,
 * then resets to the start so it can be activated again.
 */
using UnityEngine;

public class IceScraperBird : IceScraperDecoration {
    public Vector3 startPosition;
    public Vector3 endPosition;

    float birdSpeed = 0.04f;
    bool isFlying;

	void Start () 
    {
        transform.position = startPosition;
    }
	
	void Update () 
    {
        if (isFlying)
        {
            // Lerp toward a point one unit ahead with t 0.04 moves 0.04 units per frame,
            // independent of frame time.
            transform.position = Vector3.Lerp(transform.position, transform.position + (endPosition.x > startPosition.x ? Vector3.right : Vector3.left), birdSpeed);

            if (endPosition.x > startPosition.x && transform.position.x >= endPosition.x || endPosition.x < startPosition.x && transform.position.x <= endPosition.x)
            {
                isFlying = false;
                hasBeenActivated = false;
                transform.position = startPosition;
            }
        }
    }

    /// <summary>
    /// Overrides without calling the base, so no animator trigger or sound is played.
    /// </summary>
    public override void Activate()
    {
        hasBeenActivated = true;
        isFlying = true;
    }
}
