/*
 * Creates bananas from the "BananaPeel/Banana" resource, wires each one to the shared gorilla and
 * peel object, and makes the gorilla's eyes follow it. Initialize spawns a single guaranteed-good
 * banana once, and later calls do nothing.
 */
using UnityEngine;

public class BananaSpawner : MonoBehaviour {
    public Gorilla gorilla;
    public GameObject peelOff;
    public InstructionHand hand;
    public bool hasBananaBeenTrashed;
    public bool handAnimated = true;
    private bool hasInitialized;

    public void Initialize() {
        if (!hasInitialized) {
            Spawn(true);
            hasInitialized = true;
        }
    }

    public void Spawn(bool isGoodStandard = false) {
        GameObject b = Instantiate(Resources.Load("BananaPeel/Banana")) as GameObject;
        Banana banana = b.GetComponent<Banana>();

        // The swipe-down hint shows only for the guaranteed-good banana, and only while the pref
        // still equals seenPeelInstructionsValue.
        if (isGoodStandard && PlayerPrefs.GetInt(PlayerPrefsHelper.seenPeelInstructions) == PlayerPrefsHelper.seenPeelInstructionsValue) {
            hand.PlaySwipeDownAnimation();
            handAnimated = true;
        }

        // Random.Range(0, 4) yields 0 to 3, so about one in four bananas that are not forced good
        // is bad and gets mold. Until a bad banana has been trashed, every bad banana is flagged
        // as the first.
        if (Random.Range(0, 4) > 0 || isGoodStandard) {
            banana.isGood = true;
        } else {
            if (!hasBananaBeenTrashed) {
                banana.isFirstBadBanana = true;
            }

            banana.isGood = false;
            banana.AddMold();
        }

        banana.gorilla = gorilla;
        banana.peelOff = peelOff;
        // The gorilla tracks only the newest banana, and RespawnBanana destroys that one.
        gorilla.currentBanana = banana;
        gorilla.mEyes.LookAtSpecificEyeTarget(banana.bananaEyeTarget.transform);
    }
}
