/*
 * Runs the gorilla. Its mouth alternates between open and closed on randomized timers, and bananas
 * that reach it are scored through ScoreCounter. Open and Close set the state and the timer, and
 * the timer counts down only while animationRunning is false. Open and Close clear that flag, and
 * SetAnimationState sets it. Timed cycling starts only after the first good banana is digested,
 * and the time bar's timeout closes the mouth and lowers the arm.
 */
using DG.Tweening;
using UnityEngine;

public class Gorilla : MonoBehaviour {
    private static Vector3 scorePosition = new Vector3(.75f, 3.38f, 0);

    /// <summary>
    /// The mouth stays open for 1.5 to 2.5 s and closed for 1.0 to 2.0 s, drawn with the float
    /// Random.Range around each standard length.
    /// </summary>
    private static float openLengthStandard = 2f;
    private static float closedLengthStandard = 1.5f;
    private static float lengthRandomizationIndent = 0.5f;
    private static int successScoreAmount = 5;
    private static int failureScoreAmount = -5;

    public Animator mAnimator;
    public Animator mArmAnimator;
    public Animator mBodyAnimator;
    public GooglyEyes mEyes;
    public ParticleSystem mParticles;
    public BananaSpawner spawner;
    public Banana currentBanana;
    public bool eatenBananaIsGood;
    public bool open = true;
    public bool animationRunning = true;
    /// <summary>
    /// The large starting value keeps the timer above 0 until Open or Close sets a real length.
    /// </summary>
    private float timer = 999f;
    private float openLength;
    private float closedLength;

    private bool hasGottenFirstBanana;
    private bool armRaised = true;

    private int bananasInARow;

    void Start() {
        TimeBar.timeoutEvent += HandleTimeoutEvent;
    }

    public void HandleTimeoutEvent() {
        mAnimator.SetTrigger("Close");
        LowerArm();
    }

    void Update() {
        // Once the timer reaches 0, the matching trigger fires, and Update then skips this block
        // until Open or Close resets the timer. The arm lowers when under 10% of the open time
        // remains; with openLength 2.0 that is the last 0.2 s.
        if (MiniGameController.Current != null && MiniGameController.Current.GameIsRunning() && timer > 0 && hasGottenFirstBanana) {
            if (!animationRunning) {
                timer -= Time.deltaTime;
            }

            if (!open && timer <= 0) {
                mAnimator.SetTrigger("Open");
            } else if (open && timer <= 0) {
                mAnimator.SetTrigger("Close");
            } else if (open && armRaised && timer < openLength * 0.1f) {
                LowerArm();
            }
        }
    }

    private void Miss(Vector3 showPosition)
    {
        // A miss costs 5 points, ends the good-banana streak and drops the multiplier back to x1.
        ScoreCounter.UpdateCounter(failureScoreAmount, true);
        ScoreCounter.ShowScoreNotificationAtPosition(showPosition, ScoreTextSize.XXL);
        bananasInARow = 0;
        ScoreCounter.SetMultiplier(ScoreMultiplier.x1, true, MessagePosition.High);
    }

    public void Initialize() {
        mAnimator.SetTrigger("Open");
        RaiseArm();
    }

    public void SetMouthState() {
        // There is a 70% chance the mouth opens after a good banana, and otherwise it closes.
        if (Random.Range(0, 100) < 70) {
            mAnimator.SetTrigger("Open");
        } else {
            mAnimator.SetTrigger("Close");
        }
    }

    public void Open() {
        open = true;
        openLength = Random.Range(openLengthStandard - lengthRandomizationIndent, openLengthStandard + lengthRandomizationIndent);
        timer = openLength;
        animationRunning = false;
    }

    public void Close() {
        open = false;
        closedLength = Random.Range(closedLengthStandard - lengthRandomizationIndent, closedLengthStandard + lengthRandomizationIndent);
        timer = closedLength;
        animationRunning = false;
    }

    public void DigestBanana() {
        if (MiniGameController.Current.GameIsRunning()) {
            // Only a good banana sets hasGottenFirstBanana, which starts the timed cycle in
            // Update. The streak raises the multiplier to x2 at the second banana in a row and to
            // x3 at the fourth, with no change beyond that.
            if (eatenBananaIsGood) {
                if (!hasGottenFirstBanana) {
                    hasGottenFirstBanana = true;
                }

                BananaPeelAudioManager.PlayHappySound();
                ScoreCounter.UpdateCounter(successScoreAmount);
                ScoreCounter.ShowScoreNotificationAtPosition(scorePosition, ScoreTextSize.XXL);
                AudioManager.Instance.PlaySFX("Sfx/ScorePoint");

                bananasInARow++;
                if (bananasInARow == 2)
                {
                    ScoreCounter.SetMultiplier(ScoreMultiplier.x2, true, MessagePosition.High);
                }
                else if (bananasInARow == 4)
                {
                    ScoreCounter.SetMultiplier(ScoreMultiplier.x3, true, MessagePosition.High);
                }

                SetMouthState();
            } else {
                mAnimator.SetTrigger("Angry");
                Miss(scorePosition);
            }
        }
    }

    public void Discard() {
        if (MiniGameController.Current.GameIsRunning()) {
            // Trashing a bad banana gains 5 points without adding to the streak, while trashing a
            // good one counts as a miss. If the Angry animation is already playing, it restarts
            // from the beginning.
            if (!currentBanana.isGood) {
                if (!spawner.hasBananaBeenTrashed) {
                    spawner.hasBananaBeenTrashed = true;
                }

                ScoreCounter.UpdateCounter(successScoreAmount, true);
                ScoreCounter.ShowScoreNotificationAtPosition(scorePosition, ScoreTextSize.XXL);
                AudioManager.Instance.PlaySFX("Sfx/ScorePoint");

                BananaPeelAudioManager.PlayApproveSound();
            } else {
                Miss(scorePosition);
                BananaPeelAudioManager.PlayDisaproveSound();

                if (mAnimator.GetCurrentAnimatorStateInfo(0).IsName("Angry")) {
                    mAnimator.Play("Angry", 0, 0f);
                } else {
                    mAnimator.SetTrigger("Angry");
                }
            }

            RespawnBanana();
        }
    }

    public void RaiseArm() {
        mArmAnimator.SetBool("Poking", true);
        armRaised = true;
    }

    public void LowerArm() {
        mArmAnimator.SetBool("Poking", false);
        armRaised = false;
    }

    public void CloseMouth() {
        // Only the flag changes, and the timer is not reset.
        open = false;
    }

    public void HitFace() {
        mParticles.Play();
        Miss(scorePosition);
    }

    public void RespawnBanana() {
        // The current banana is destroyed even when the game is not running, and a new one spawns
        // only while it is.
        Destroy(currentBanana.gameObject);

        if (MiniGameController.Current.GameIsRunning()) {
            spawner.Spawn();
        }
    }

    public void SetAnimationState() {
        animationRunning = true;
    }

    public void RunAngryBodyAnimation() {
        mBodyAnimator.SetTrigger("Angry");
    }

    public void RunHitBodyAnimation() {
        mBodyAnimator.SetTrigger("Hit");
    }

    public void Scream() {
        BananaPeelAudioManager.PlayAngrySound();
    }

    public void Slap() {
        // The camera shakes for 1.25 s; the device also vibrates and a slap sound plays.
        Camera.main.transform.DOShakePosition(1.25f, new Vector3(1.25f, 2f, 0f), 15, 45f, false, true);
        Handheld.Vibrate();
        BananaPeelAudioManager.PlaySlapSound();
    }

    void OnDestroy() {
        // Removes the timeout subscription added in Start.
        TimeBar.timeoutEvent -= HandleTimeoutEvent;
    }
}
