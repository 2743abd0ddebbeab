/*
 * Runs one hot dog from its plate to the eater's mouth. Update handles dragging: it lifts the dog
 * off its plate on the first drag, discards it if it falls off screen, and drops it if the game
 * stops. CheckIfInJaw then hands the dog to the eater once it lies in the jaw box while the jaw is
 * open. After that, Jaw calls Chew on each chew. Each HotDogPart queues itself or its children
 * into the staging lists, and Chew merges those lists into mHotDogParts. When no parts remain,
 * Chew scores the dog and asks for the next one.
 */
using System.Collections.Generic;
using UnityEngine;

public class HotDog : MonoBehaviour {

    public enum Size { Small, Medium, Large }
    public Size mSize;
    public int chewsNeeded;
    public int chewsTaken;
    public int bitesSwallowed;
    public int tier = 1;
    public bool inJaw;
    /// <summary>
    /// True only while this transform has no children; chewed pieces are reparented under it by
    /// HotDogPart.Chew.
    /// </summary>
    public bool isDigestable{ get { return transform.childCount == 0; } }
    public BoxCollider2D inJawBox;
    public Eater eater;
    public HotDogSpawner spawner;
    public Dragable mDragable;
    /// <summary>
    /// Live pieces of the dog; element 0 is the reference point for the drag, drop, fall and jaw
    /// checks.
    /// </summary>
    public List<GameObject> mHotDogParts;
    /// <summary>
    /// Staging lists filled by HotDogPart.Chew during Chew's loop and merged into mHotDogParts
    /// after it.
    /// </summary>
    public List<GameObject> mNewParts;
    public List<GameObject> mRemoveParts;
    bool chewedForTheVeryFirstTime;

	void Update () {

        if (inJaw)
        {
            // Once in the jaw, the dog is no longer dragged, dropped or re-checked here.
            return;
        }
        if (MiniGameController.Current.GameIsRunning())
        {
            // Dragging comes back whenever the eater is not chewing; CheckIfInJaw turns it off.
            if (eater.state != Eater.State.Chew && mDragable.enabled == false)
            {
                mDragable.enabled = true;
            }
            // A parent means the dog still sits on its plate. Detaching it leaves a plate with no
            // HotDog inside, which the spawner then slides off to its end position.
            if (mDragable.dragged && transform.parent != null)
            {
                // check if user has dragged dog before, if not, stop instructions
                if (PlayerPrefs.GetInt(PlayerPrefsHelper.seenHotDogInstructions) == PlayerPrefsHelper.seenHotDogInstructionsValue && eater.dragDogInstructionsShowing)
                {
                    eater.instructionHand.Stop();
                    eater.dragDogInstructionsShowing = false;
                }
                Vector3 droppedPos = mHotDogParts[0].transform.position;
                droppedPos.z = 3f;
                mHotDogParts[0].transform.position = droppedPos;
                transform.parent = null;
                eater.eyes.draggedHotDog = this;
            }
            if (mHotDogParts.Count > 0)
            {
                // Below bottomBoundary (-6) the dog counts as lost: the spawner is told to make a
                // new one.
                if (mHotDogParts[0].transform.position.y < HotDogValues.bottomBoundary)
                {
                    spawner.shouldSpawn = true;
                    Destroy(this.gameObject);
                }
            }
            if (mHotDogParts.Count > 0)
            {
                // A released dog below dropYValue (1) goes to layer 1, which the game controller
                // sets to ignore collisions with layers 0 and 5, so it falls through the scene.
                if (mHotDogParts[0].transform.position.y < HotDogValues.dropYValue && transform.parent == null && !mDragable.dragged)
                {
                    mHotDogParts[0].layer = 1;
                    Vector3 pos = mHotDogParts[0].transform.position;
                    pos.z = 3f;
                    mHotDogParts[0].transform.position = pos;
                }
            }
        }
        else if (mDragable.enabled == true && mDragable.dragged == true)
        {
            // When the game is not running, a held dog is released and can't be picked up again.
            mDragable.Drop();
            mDragable.enabled = false;
        }
        CheckIfInJaw();
    }
    void CheckIfInJaw()
    {
        if (inJawBox.OverlapPoint(mHotDogParts[0].transform.position))
        {
            if (!mDragable.dragged && eater.jaw.IsJawInPosition(Vector2.down) && !inJaw && eater.currentHotDog == null)
            {
                inJaw = true;
                foreach (Transform child in gameObject.GetComponentsInChildren<Transform>())
                {
                    // Layer 5 is applied to the dog and every piece, including its own transform.
                    child.gameObject.layer = 5;
                }
                // if not first hot dog display tutorial for touching jaw
                if (PlayerPrefs.GetInt(PlayerPrefsHelper.seenHotDogInstructions) == PlayerPrefsHelper.seenHotDogInstructionsValue && eater.state != Eater.State.Chew)
                {
                    eater.instructionHand.TouchCheek();
                }
                mDragable.enabled = false;
                Vector3 localPos = mHotDogParts[0].transform.localPosition;
                localPos.z = HotDogValues.zValueOfJaw;
                mHotDogParts[0].transform.localPosition = localPos;
                eater.SetTimeLimits(mSize);
                // Both references are set so that Jaw.OnDrag's currentHotDog.Chew reaches this
                // dog.
                eater.currentHotDog = this;
                eater.jaw.currentHotDog = this;
                eater.state = Eater.State.Chew;
			}
        }
    }
    public void Chew()
    {
        // The eater's timer starts on the first chew, not when the dog enters the jaw.
        if (!chewedForTheVeryFirstTime)
        {
            eater.timerRunning = true;
            eater.timerAnimator.SetTrigger("Start");
            chewedForTheVeryFirstTime = true;
        }
        if (mHotDogParts.Count == 0)
        {
            return;
        }
        // Parts only queue changes, because changing mHotDogParts inside this foreach would throw.
        // Example: one part with two children leaves one entry in mRemoveParts and two in
        // mNewParts, so the count goes from 1 to 2.
        foreach (GameObject part in mHotDogParts)
        {
            part.GetComponent<HotDogPart>().Chew();
        }
        while (mRemoveParts.Count > 0)
        {
            mHotDogParts.Remove(mRemoveParts[0]);
            Destroy(mRemoveParts[0]);
            mRemoveParts.RemoveAt(0);
        }
        if (mNewParts.Count > 0)
        {
            mHotDogParts.AddRange(mNewParts);
            mNewParts.Clear();
        }
        // An empty list means the dog is swallowed; the score comes from the eater's remaining
        // time.
        if (mHotDogParts.Count == 0)
        {
            HotDogSounds.PlayGulp();
            if (MiniGameController.Current.GameIsRunning())
            {
                eater.lightAnimator.SetTrigger("greenLight");
                eater.spawner.shouldSpawn = true;
                eater.counter.CountUp();
                eater.timerAnimator.SetTrigger("End");
                ScoreCounter.UpdateCounter(eater.GetScoreBasedOffTime(), false, false);
                ScoreCounter.ShowScoreNotificationAtPosition(eater.timerTransform.position + HotDogValues.timeScorePosIndent, ScoreTextSize.ExtraLarge);
            }
        }
        else
        {
            HotDogSounds.PlayChew();
        }
    }
    public void SpitOut()
    {
        eater.particleAnimationEvents.PlayParticleSystem("SpittingParticles");
        eater.eaterAnimator.SetTrigger("Cough");
        // After this the list is empty, so later Chew calls return early and Update skips its
        // position checks.
        foreach(GameObject part in mHotDogParts)
        {
            if (part.GetComponent<HotDogPart>() != null)
            {
                part.GetComponent<HotDogPart>().Spit();
            }
        }
        mHotDogParts.Clear();
    }
}
