/*
 * Moves one banana through the peel minigame with a state machine polled in Update. The banana
 * slides in from off-screen left to the play area and waits. Once its state is set, it either
 * plays the throw-at-gorilla animation or slides off to the right, where reaching the trash
 * position calls DiscardBanana. Hit resolves a throw against the gorilla's mouth state and then
 * has the gorilla respawn. When the game stops running, a waiting or arriving banana is sent to
 * the trash.
 */
using DG.Tweening;
using UnityEngine;

public class Banana : MonoBehaviour {
    public enum State {
        empty = 0,
        goingToPlayArea = 1,
        goingToGorilla = 2,
        inMotion = 3,
        goingToTrash = 4,
        lookingForTrashPosition = 5,
    }

    //INSTANCE DATA
    private Vector3 startPosition {
        get {
            // Start point: 15% of the screen width past the left edge, vertically centered at the
            // near clip plane, with z forced to -1. It is recomputed from Camera.main on every
            // read.
            Vector3 startPos = Camera.main.ScreenToWorldPoint(new Vector3(-(Screen.width * 0.15f), Screen.height / 2, Camera.main.nearClipPlane));
            startPos.z = -1;

            return startPos;
        }
    }
    private Vector3 trashPosition {
        get {
            // Trash point: x at 115% of the screen width, which is 15% past the right edge, with
            // the same height and z as the start.
            Vector3 startPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * 1.15f, Screen.height / 2, Camera.main.nearClipPlane));
            startPos.z = -1;

            return startPos;
        } 
    }

    public State bananaState;
    public bool isGood;
    public bool isFirstBadBanana = false;
    public Animator mAnimator;
    public Animator leftPeelAnimator;
    public Animator rightPeelAnimator;
    public GameObject[] mMolds;
    public Gorilla gorilla;
    public GameObject peelOff;
    public GameObject bananaEyeTarget;
    private static Vector3 playAreaPosition = new Vector3(0, -1, -1);
    /// <summary>
    /// This is a Lerp factor, not a speed. Each frame the banana closes half of the remaining gap,
    /// so a gap of 8 becomes 4, then 2, then 1, which ties the motion to frame rate.
    /// </summary>
    private static float bananaSpeed = 0.5f;
    // Use this for initialization
    void Start() {
        transform.position = startPosition;
    }

    private void Update() {
        if (MiniGameController.Current != null && !MiniGameController.Current.GameIsRunning()) {
            if (bananaState == State.empty || bananaState == State.goingToPlayArea) {
                bananaState = State.lookingForTrashPosition;
            }
        }

        switch (bananaState) {
            case State.goingToPlayArea:
                transform.position = Vector3.Lerp(transform.position, playAreaPosition, bananaSpeed);
                // Vector3 == compares approximately, so the halving gap eventually counts as
                // arrived. Setting the state to empty then leaves the banana waiting.
                if (transform.position == playAreaPosition)
                    bananaState = State.empty;
                break;
            // goingToGorilla and goingToTrash each last one frame. They swap the peel visuals,
            // reset the instruction hand and move on to the next state.
            case State.goingToGorilla:
                peelOff.SetActive(true);
                leftPeelAnimator.gameObject.SetActive(false);
                rightPeelAnimator.gameObject.SetActive(false);

                mAnimator.SetTrigger("ThrowAtGorilla");
                AnimationCheck();
                bananaState = State.inMotion;
                break;
            // Trashing plays no animation and goes straight into sliding toward the trash point.
            case State.goingToTrash:
                peelOff.SetActive(true);
                leftPeelAnimator.gameObject.SetActive(false);
                rightPeelAnimator.gameObject.SetActive(false);
                AnimationCheck();
                bananaState = State.lookingForTrashPosition;
                break;
            case State.lookingForTrashPosition:
                transform.position = Vector3.Lerp(transform.position, trashPosition, bananaSpeed);

                if (transform.position == trashPosition)
                    DiscardBanana();
                break;
        }
    }

    public void AddMold() {
        // Enables one random mold object. The integer Random.Range excludes its upper bound, so
        // every index is possible.
        mMolds[Random.Range(0, mMolds.Length)].SetActive(true);
    }

    public void Hit() {
        // Resolving the first bad banana while the pref still equals seenPeelInstructionsValue
        // bumps it by one. BananaSpawner then no longer finds that value and stops showing the
        // swipe hint.
        if (isFirstBadBanana && PlayerPrefs.GetInt(PlayerPrefsHelper.seenPeelInstructions) == PlayerPrefsHelper.seenPeelInstructionsValue)
        {
            PlayerPrefs.SetInt(PlayerPrefsHelper.seenPeelInstructions, PlayerPrefsHelper.seenPeelInstructionsValue + 1);
        }

        // With the mouth open, the gorilla swallows, and eatenBananaIsGood is recorded for
        // DigestBanana. With the mouth closed during play, the hit-head animation restarts from
        // frame 0 if it is already playing, and is triggered otherwise.
        if (gorilla.open) {
            gorilla.mAnimator.SetTrigger("Swallow");
            gorilla.eatenBananaIsGood = isGood;

            BananaPeelAudioManager.PlaySwallow();
        } else if (MiniGameController.Current.GameIsRunning()) {
            if (gorilla.mAnimator.GetCurrentAnimatorStateInfo(0).IsName("GorillaHitHead")) {
                gorilla.mAnimator.Play("GorillaHitHead", 0, 0);
            } else {
                gorilla.mAnimator.SetTrigger("Hit");
            }

            BananaPeelAudioManager.PlayBananaHit();
        }

        // Runs in every case; it destroys this banana and spawns the next one only while the game
        // is running.
        gorilla.RespawnBanana();
    }

    public void DiscardBanana() {
        // Scoring and respawn through Gorilla.Discard happen only while the game is running.
        if (MiniGameController.Current.GameIsRunning()) {
            if (isFirstBadBanana && PlayerPrefs.GetInt(PlayerPrefsHelper.seenPeelInstructions) == PlayerPrefsHelper.seenPeelInstructionsValue) {
                PlayerPrefs.SetInt(PlayerPrefsHelper.seenPeelInstructions, PlayerPrefsHelper.seenPeelInstructionsValue + 1);
            }

            gorilla.Discard();
        }
    }

    private void AnimationCheck() {
        // The instruction arrows are hidden the first time a banana leaves. Clearing handAnimated
        // stops later bananas from resetting them again.
        if (gorilla.spawner.handAnimated) {
            gorilla.spawner.hand.Reset();
            gorilla.spawner.handAnimated = false;
        }
    }
}
