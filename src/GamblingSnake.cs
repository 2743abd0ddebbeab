/*
 * Static entry points that fire the snake's animator triggers and voice lines on the single scene
 * instance; place-bets uses clip 0 of the "Snake" collection and lets-spin uses clip 1. Calls fail
 * if no instance has woken.
 */
using UnityEngine;

public class GamblingSnake : MonoBehaviour
{
    private static GamblingSnake instance = null;
    Animator animator;
    public Animator headAnimator;

    private void Awake()
    {
        instance = this;
        animator = GetComponent<Animator>();
    }

    public static void Enter()
    {
        instance.animator.SetTrigger("Enter");
    }

    public static void SayPlaceYourBets()
    {
        instance.headAnimator.SetTrigger("Speak1");
        AudioCollection.PlaySoundFromCollection("Snake", 0, 1.0f);
    }

    public static void SayLetsSpin()
    {
        instance.headAnimator.SetTrigger("Speak2");
        AudioCollection.PlaySoundFromCollection("Snake", 1, 1.0f);
    }

    public static void LookAtWheel()
    {
        instance.headAnimator.SetTrigger("Spin");
    }
    void OnDestroy()
    {
        instance = null;
    }
}
