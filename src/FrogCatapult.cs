/*
 * Animates a catapult that the hammer fires, and launches the frog loaded into it. Static methods
 * forward to the single live instance set in Awake, and do nothing when there is none.
 * LoadWithFrog parents a frog to the thrower. PushButton plays the button press and the arm swing,
 * and releases the frog partway through the swing. When the sequence ends it calls Reset, which
 * returns the arm and button, resets the hammer and steps the frog queue after 0.25 s.
 */
using UnityEngine;
using DG.Tweening;

public class FrogCatapult : MonoBehaviour
{
    private static FrogCatapult instance = null;
    public Transform button;
    public Transform thrower;
    public ParticleSystem impactParticles;

    /// <summary>
    /// Set by LoadWithFrog and cleared at release, so IsLoaded reports false from the release until
    /// the next load.
    /// </summary>
    public FrogProjectile loadedFrog;
    private string catapultButtonAudioCollection = "CatapultButton";

    private void Awake() 
    {
        instance = this;
    }

	void Update()
    {
    }

    public static bool IsLoaded()
    {
        if (instance != null)
        {
            return instance.loadedFrog != null;
        }
        return false;
    }

    public static void LoadWithFrog(FrogProjectile frog)
    {
        if (instance != null)
        {
            instance.loadedFrog = frog;
            // Parenting to the thrower makes the frog follow the arm's rotation until it is
            // released.
            frog.transform.SetParent(instance.thrower);
        }
    }

    public static void PushButton(float force)
    {
        if (instance != null)
        {
            instance.Throw(force);
        }
    }

    public static void Reset()
    {
        if (instance != null)
        {
            instance.thrower.DOLocalRotate(new Vector3(), 0.25f);
            instance.button.DOBlendableLocalMoveBy(Vector3.up * 0.35f, 0.25f)
                .SetEase(Ease.OutBack, 1.25f);
            FrogHammer.Reset();
            // The queue steps only after the 0.25 s return tweens have had time to finish.
            instance.WaitAndThen(0.25f, 
            () => 
            {
                FrogQueue.StepQueue();
            });
        }
    }

    private void Throw(float force)
    {
        // Harder hits swing faster: force 0 gives 0.65 s, force 0.5 gives 0.4 s and force 1 gives
        // 0.15 s.
        float throwDuration = 0.65f - force * 0.5f;

        // Play the button sound effect.
        AudioCollection.PlaySoundFromCollection( catapultButtonAudioCollection, 0, 1f );

        Sequence throwSequence = DOTween.Sequence();
            throwSequence.Append(button.DOBlendableLocalMoveBy(Vector3.up * -0.35f, 0.1f));
            throwSequence.Append(thrower.DOBlendableLocalRotateBy(Vector3.forward * -90f, throwDuration)
                .SetEase(Ease.OutBack));
            // Appended last, so Reset runs only after both the press and the full swing have
            // finished.
            throwSequence.AppendCallback(Reset);
            // The frog is released a third of the way into the swing, after the 0.1 s button
            // press; for force 1 that is at 0.15 s.
            throwSequence.InsertCallback(0.1f + throwDuration / 3f, delegate
            { 
                AudioCollection.PlayRandomSoundFromCollection( "Wooshes", 1f );
                loadedFrog.AddForce(force);
                loadedFrog = null;
            });
            throwSequence.Play();

            // The particles start together with the throw, and only for hits stronger than half
            // force.
            if (force > 0.5f)
            {
                impactParticles.Play();
            }
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
