/*
 * Runs the tower-stacking round: Initialize moves the current tower into oldBuiltBlocks, places a
 * full-size base block and starts the first moving block, either at once or after a delay. Spawn
 * then drops each new IceBlock above the top, alternating sides, raising the speed each time, and
 * hands the block the current top. SpawnBuiltBlock records each placed block as the new top and
 * scores it, and SpawnSplinterBlock throws an offcut away with physics. previousBlock is shared
 * state that SpawnBuiltBlock sets and Spawn and SpawnSplinterBlock read, so the base block must
 * exist before either of those runs. After a reset, the camera tween calls DestroyOldBlocks, which
 * tears down the previous tower from the top.
 */
using System.Collections.Generic;
using UnityEngine;

public class IceBlockSpawner : MonoBehaviour
{
    public IceCameraController cameraController;

    public FlipCounter counter;
    public Animator penguinAnimator;
	public Animator[] scoreAnimators;

    public ParticleSystem splitParticleSystem;
    public ParticleSystem crackParticleSystem;

    public Sprite[] iceBlockSprites;

    public static float blockSpawnDelay = 1.75f;

    public static float sideWidth = 0.035f;

    /// <summary>
    /// X positions where a new moving block appears; Spawn alternates between them, starting on the
    /// right.
    /// </summary>
    public static float leftBorderPos = -2.5f;
    public static float rightBorderPos = 2.5f;

    public static float transferSpeed = 0.24f;

    /// <summary>
    /// Shared, mutable position: between spawns its y holds the landing height of the latest moving
    /// block, and Spawn raises it temporarily to place the new block high above.
    /// </summary>
    static Vector3 startPosition = new Vector3(0f, 0f, 0f);
    static Vector3 startBlockPosition = new Vector3(0f, -2.925f, 0f);

    /// <summary>
    /// Full block size, used for the base block and as the width cap for the bigger-block reward.
    /// </summary>
    static Vector2 blockSize = new Vector2(2f, 1.06f);

    /// <summary>
    /// The sign of the forward force follows the splinter's direction of travel; the downward
    /// component is drawn at random between the min and max values.
    /// </summary>
    static float splinterForwardForce = 25f;
    static float splinterDownwardForceMin = -10f;
    static float splinterDownwardForceMax = -25f;

    static float splinterTorqueMin = 25f;
    static float splinterTorqueMax = 75f;

    /// <summary>
    /// The speed restarts at 2 in Initialize and rises by 0.025 per spawned block, so after 40
    /// spawns it is 3.0.
    /// </summary>
    static float speedStart = 2f;
    static float speedIncrease = 0.025f;
    /// <summary>
    /// Spawn compares this with perfectsNeededForUpgrade and resets it, and Initialize also zeroes
    /// it; the spawner itself never increments it.
    /// </summary>
    public int perfectCount = 0;
    static int perfectsNeededForUpgrade = 5;

    /// <summary>
    /// Width multiplier for the reward block: a 1.0-wide top becomes 1.75 wide, which is only
    /// allowed while the result is no wider than blockSize.x.
    /// </summary>
    static float perfectBonusIncrease = 1.75f;
    public float iceBlockSpeed = 0.0f;

    public Color normalColor;
    public Color highscoreColor;

    /// <summary>
    /// Includes the base block, so the round's score is Count - 1.
    /// </summary>
    List<GameObject> builtBlocks = new List<GameObject>();
    /// <summary>
    /// Tower from the previous round, kept alive until DestroyOldBlocks tears it down.
    /// </summary>
    List<GameObject> oldBuiltBlocks = new List<GameObject>();

    IceBlockBuilt previousBlock;

    bool startRight;
    int highScore = 0;
    bool hasStarted = false;
    /// <summary>
    /// Starts true, so the high-score animation and sound stay off until an Initialize call with a
    /// nonzero delay clears this flag.
    /// </summary>
    bool playedHighScoreSoundThisRound = true;

    // Use this for initialization
    void Start ()
    {
        // Forces full opacity whatever alpha the inspector colors were given.
        normalColor.a = 1.0f;
        highscoreColor.a = 1.0f;
    }

    public void StartSpawner()
    {
        // Only the first call initializes; later rounds are reset through Initialize directly.
        if(!hasStarted)
        {
            Initialize();

            hasStarted = true;
        }
    }

    public void Initialize(float delayFirstBlock = 0.0f)
    {
        // The old tower is copied before clearing so the camera reset can destroy it afterward.
        oldBuiltBlocks = new List<GameObject>(builtBlocks);
        builtBlocks.Clear();

        iceBlockSpeed = speedStart;

        Sprite blockSprite = iceBlockSprites[Random.Range(0, iceBlockSprites.Length)];
        // Passing true skips the sound, score and counter, but still makes this block
        // previousBlock, which Spawn needs.
        SpawnBuiltBlock(startBlockPosition, blockSize, blockSprite, blockSprite.rect, true);
        startPosition.y = previousBlock.gameObject.transform.position.y;


        startRight = true;
        perfectCount = 0;

        counter.Initialize();
        counter.ShowColor(normalColor);

        // With a delay, the first block arrives later, the high-score celebration is re-armed for
        // this round and the counter is flipped.
        if(delayFirstBlock != 0.0f)
        {
            Invoke("Spawn", delayFirstBlock);
            playedHighScoreSoundThisRound = false;
            counter.Flip();
        }
        else
        {
            Spawn();
        } 
        
        // The camera tweens back down and, when finished, calls DestroyOldBlocks.
        cameraController.ResetCamera();
    }

    public void Spawn()
    {
        // When the game is not running nothing is spawned, which ends the spawn chain.
        if(MiniGameController.Current.GameIsRunning())
        {

            if (startRight)
            {
                startPosition.x = rightBorderPos;
            }
            else
            {
                startPosition.x = leftBorderPos;
            }

            // Landing height for the new block: one block height above the current
            // startPosition.y.
            float previousPosition = startPosition.y + previousBlock.rect.height;

            // Spawn height is eight block heights up; with a height of 1.06 the block starts 8.48
            // above.
            startPosition.y += previousBlock.rect.height * 8.0f;

            GameObject g = Instantiate(Resources.Load("IceScraper/IceBlock")) as GameObject;
            g.transform.position = startPosition;

            if (perfectCount == perfectsNeededForUpgrade)
            {
                // Example: a top 1.0 wide grows to 1.75 (≤ 2) and shows the message; a top 1.2
                // wide would give 2.1, so a full-size block with the previous sprite is used
                // instead. The sound plays in both cases.
                if(previousBlock.rect.width * perfectBonusIncrease <= blockSize.x)
                {
                    ScoreCounter.ShowMessageAtPosition(Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, Camera.main.nearClipPlane)), "Bigger block!", false, false, ScoreTextSize.Medium);
                    g.GetComponent<IceBlock>().SetUpBlock(startPosition, new Vector2(previousBlock.rect.width * perfectBonusIncrease, previousBlock.rect.height), iceBlockSprites[Random.Range(0, iceBlockSprites.Length)], previousBlock.rect);
                }
                else
                {
                    g.GetComponent<IceBlock>().SetUpBlock(startPosition, blockSize, previousBlock.iceBlockSprite, previousBlock.rect);

                }

                perfectCount = 0;

                IceScraperAudioManager.PlayBiggerBlockSound();
            }
            else
            {
                // Usual case: the new block keeps the previous block's size but gets a random
                // sprite.
                g.GetComponent<IceBlock>().SetUpBlock(startPosition, previousBlock.rect.size, iceBlockSprites[Random.Range(0, iceBlockSprites.Length)], previousBlock.rect);
            }

            // The landing height replaces the raised spawn height, becomes the target passed to
            // the block, and serves as the base for the next Spawn.
            startPosition.y = previousPosition;
            g.GetComponent<IceBlock>().InitializeIceBlock(this, previousBlock, !startRight, startPosition);

            startRight = !startRight;

            // The camera follows only once the tower holds more than the base block.
            if (builtBlocks.Count > 1)
            {
                cameraController.MoveCamera(g.GetComponent<IceBlock>().rect.height);
            }

            iceBlockSpeed += speedIncrease;
        }
    }

    /// <summary>
    /// Adds a placed block to the tower and makes it the top that later spawns and splinters
    /// measure from.
    /// </summary>
    public void SpawnBuiltBlock(Vector3 setPosition, Vector2 setRectSize, Sprite setSprite, Rect setPreviousRect, bool firstBlock = false)
    {
        GameObject g = Instantiate(Resources.Load("IceScraper/IceBlockBuilt")) as GameObject;
        g.transform.position = setPosition;
        g.GetComponent<IceBlockBuilt>().SetUpBlock(setPosition, setRectSize, setSprite, setPreviousRect);

        builtBlocks.Add(g);

        previousBlock = g.GetComponent<IceBlockBuilt>();

        if (!firstBlock)
        {
            IceScraperAudioManager.PlayIceCutSound(UnityEngine.Random.Range(0.8f, 1.2f));

            penguinAnimator.SetTrigger("PenguinJump");
            counter.CountUp();

            // Count - 1 leaves out the base block, so six built blocks score 5; highScore is never
            // reset, so it carries over between rounds.
            if (builtBlocks.Count - 1 > highScore)
            {
                highScore = builtBlocks.Count - 1;

                counter.ShowColor(highscoreColor);

                // The counter turns to the high-score color on every new best, but the animators
                // and sound fire at most once per round.
                if(!playedHighScoreSoundThisRound)
                {
                    foreach(Animator animator in scoreAnimators)
                    {
                        animator.SetTrigger("Play");
                    }

                    IceScraperAudioManager.PlayHighScoreSound();
                    playedHighScoreSoundThisRound = true;
                }
            }

            ScoreCounter.UpdateCounter(1, false, false);
            // The score popup appears one unit above the newest block.
            ScoreCounter.ShowScoreNotificationAtPosition(new Vector3(builtBlocks[builtBlocks.Count-1].transform.position.x, builtBlocks[builtBlocks.Count - 1].transform.position.y + 1.0f, builtBlocks[builtBlocks.Count - 1].transform.position.z), ScoreTextSize.Medium);
        }
    }

    public void SpawnSplinterBlock(Vector3 setPosition, Vector2 setRectSize, bool isGoingRight, Sprite setSprite, bool playParticle = true)
    {
        GameObject g = Instantiate(Resources.Load("IceScraper/IceBlockSplinter")) as GameObject;
        g.transform.position = setPosition;
        // The offcut's previous rect comes from the current top block.
        g.GetComponent<IceBlockSplinter>().SetUpBlock(setPosition, setRectSize, setSprite, previousBlock.rect);

        Vector2 forceVector;
        if(isGoingRight)
        {
            forceVector = new Vector2(splinterForwardForce, Random.Range(splinterDownwardForceMin, splinterDownwardForceMax));
        }
        else
        {
            forceVector = new Vector2(-splinterForwardForce, Random.Range(splinterDownwardForceMin, splinterDownwardForceMax));
        }

        // The force and torque are random for each splinter, so every offcut tumbles differently.
        g.GetComponent<IceBlockSplinter>().mRigidbody.AddForce(forceVector);
        g.GetComponent<IceBlockSplinter>().mRigidbody.AddTorque(Random.Range(splinterTorqueMin, splinterTorqueMax));

        if(playParticle)
        {
            splitParticleSystem.transform.position = setPosition;
            splitParticleSystem.Play();
        }
    }

    public void DestroyOldBlocks()
    {
        if(oldBuiltBlocks.Count > 0)
        {
            for (int i = oldBuiltBlocks.Count - 1; i >= 0; i--)
            {
                // Blocks more than one block height above the top of the screen are destroyed at
                // once; the loop runs backward so RemoveAt does not skip entries.
                if (oldBuiltBlocks[i].transform.position.y > Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height, Camera.main.nearClipPlane)).y + blockSize.y)
                {
                    Destroy(oldBuiltBlocks[i]);
                    oldBuiltBlocks.RemoveAt(i);
                }
            }

            // Blocks still in view are then removed one at a time from the top by
            // RemoveTopBlockChain.
            crackParticleSystem.Play();

            RemoveTopBlockChain();
        }
    }

    /// <summary>
    /// Destroys the highest old block and, while more than one remains, schedules itself again
    /// after 0.1 s, giving a cascading collapse.
    /// </summary>
    public void RemoveTopBlockChain()
    {
        Destroy(oldBuiltBlocks[oldBuiltBlocks.Count - 1]);
        oldBuiltBlocks.RemoveAt(oldBuiltBlocks.Count - 1);

        if(oldBuiltBlocks.Count > 1)
        {
            // The sound pitch is the remaining block count, so it falls as the tower shrinks.
            IceScraperAudioManager.PlayDestroyBlockSound(oldBuiltBlocks.Count);

            // Particles move to the bottom center of the new top block.
            crackParticleSystem.transform.position = new Vector3(oldBuiltBlocks[oldBuiltBlocks.Count - 1].GetComponent<IceBlockBuilt>().rect.center.x,
                oldBuiltBlocks[oldBuiltBlocks.Count - 1].GetComponent<IceBlockBuilt>().rect.center.y - oldBuiltBlocks[oldBuiltBlocks.Count - 1].GetComponent < IceBlockBuilt>().rect.height/2,
                oldBuiltBlocks[oldBuiltBlocks.Count - 1].transform.position.z);

            Invoke("RemoveTopBlockChain", 0.1f);
        }
        else
        {
            // The final block is destroyed directly instead of through another scheduled call,
            // then the list is emptied.
            if(oldBuiltBlocks.Count == 1)
            {
                Destroy(oldBuiltBlocks[0]);
            }

            oldBuiltBlocks.Clear();

            // The crack particles stop 0.05 s after the last block goes.
            Invoke("StopCrackParticleSystem", 0.05f);
        }
    }

    void StopCrackParticleSystem()
    {
        crackParticleSystem.Stop();
    }
}
