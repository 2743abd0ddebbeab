using UnityEngine;
using DG.Tweening;

public class HotDogSpawner : MonoBehaviour {

    /// <summary>
    /// Plates move from start to middle, wait there with their dog, then slide to the end once the
    /// dog is taken.
    /// </summary>
    static float speed = 40f;
    static Vector3 startPos = new Vector3(-6, -4.22f, 3.7f);
    static Vector3 middlePos = new Vector3(0, -4.22f, 3.7f);
    static Vector3 endPos = new Vector3(6, -4.22f, 3.7f);
    public HotDogSounds hotDogSounds;
    public Eater eater;
    public BoxCollider2D inJawBox;
    public Transform hotDogFolder;
    public HotDog currentHotDog;
    public bool shouldSpawn;
    bool dragInstructionsStarted;
    bool hasInitialized;

    public void Initialize()
    {
        if (!hasInitialized)
        {
            Spawn();
            hasInitialized = true;
        }
    }
	void Update () {
		if (MiniGameController.Current.GameIsRunning())
        {
            bool allDogsInMiddle = true;
            foreach(Transform child in hotDogFolder)
            {
                // if the x position of the hot dog is greater or equal to the middle and there is no hot dog in its children move it towards the end
                if (child.position.x >= middlePos.x && child.GetComponentInChildren<HotDog>() == null)
                {
                    child.position = Vector3.MoveTowards(child.position, endPos, speed * Time.deltaTime);
                }
                // if the hot dog is at the middle and the player has already played the game before, show the player where to drag the dog in the beginning
                else if (child.position.x == middlePos.x && PlayerPrefs.GetInt(PlayerPrefsHelper.seenHotDogInstructions) == PlayerPrefsHelper.seenHotDogInstructionsValue && !dragInstructionsStarted)
                {
                    eater.instructionHand.DragDog(child.position);
                    eater.dragDogInstructionsShowing = true;
                    dragInstructionsStarted = true;
                }
                else if (child.position.x < middlePos.x)
                {
                    child.position = Vector3.MoveTowards(child.position, middlePos, speed * Time.deltaTime);
                    // A plate still on its way in holds back new spawns so plates never overlap.
                    allDogsInMiddle = false;
                }
            }
            // remove any dog that has reached its end position
            for (int i = 0; i < hotDogFolder.childCount; i++)
            {
                // MoveTowards lands exactly on endPos, so exact equality is enough to detect
                // arrival.
                if (hotDogFolder.GetChild(i).transform.position == endPos)
                {
                    Destroy(hotDogFolder.GetChild(i).gameObject);
                }
            }
            // if all prev. hot dogs are in the middle and this class recieves the verification to spawn, spawn a new hot dog
            if (shouldSpawn && allDogsInMiddle)
            {
                Spawn();
            }
        }
	}
    void Spawn()
    {
        // The upper bound is exclusive, giving 0 to 5; 5 falls to the default plate.
        int index = Random.Range(0, 6);
        GameObject newHotDogFolder;
        switch (index)
        {
            case 0:
                newHotDogFolder = (GameObject)Instantiate(Resources.Load("HotDogEater/PlateBig"));
                HotDogSounds.PlayHotDogBigSound();
                break;
            case 1:
                newHotDogFolder = (GameObject)Instantiate(Resources.Load("HotDogEater/PlateBigLight"));
                HotDogSounds.PlayHotDogBigLightSound();
                break;
            case 2:
                newHotDogFolder = (GameObject)Instantiate(Resources.Load("HotDogEater/PlateYellow"));
                HotDogSounds.PlayHotDogYellowSound();
                break;
            case 3:
                newHotDogFolder = (GameObject)Instantiate(Resources.Load("HotDogEater/PlateSmallLight"));
                HotDogSounds.PlayHotDogSmallLightSound();
                break;
            case 4:
                newHotDogFolder = (GameObject)Instantiate(Resources.Load("HotDogEater/PlateSmallRed"));
                HotDogSounds.PlayHotDogSmallRedSound();
                break;
            default:
                newHotDogFolder = (GameObject)Instantiate(Resources.Load("HotDogEater/Plate"));
                HotDogSounds.PlayHotDogSound();
                break;
        }

        Transform newHotDogTransform = newHotDogFolder.transform;
        newHotDogTransform.position = startPos;
        newHotDogTransform.SetParent(hotDogFolder);
        HotDog newHotDog = newHotDogTransform.GetComponentInChildren<HotDog>();
        // Every spawned dog gets 6 whatever its size.
        newHotDog.chewsNeeded = 6;
        newHotDog.inJawBox = inJawBox;
        newHotDog.eater = eater;
        newHotDog.spawner = this;
        currentHotDog = newHotDog;
        shouldSpawn = false;
    }
}
