/*
 * Drives the block the player drops in the stacking minigame. After InitializeIceBlock supplies
 * the spawner, the block below and a target position, Update first moves the block to that target,
 * then moves it back and forth between the spawner's borders until a click. TryCut uses
 * IceBlockCalculations to split the block against the one below into a kept part, placed through
 * spawner.SpawnBuiltBlock, and an overhang spawned as a splinter. A miss turns the whole block
 * into a splinter and hands control back to the spawner. Either way the block then destroys
 * itself.
 */
using UnityEngine;

public class IceBlock : IceBlockBuilt
{
    public Animator suctionAnimator;

    IceBlockSpawner spawner;
    IceBlockBuilt previousBlock;
	bool isGoingRight;
	Vector3 startPosition;
    /// <summary>
    /// Starts true so each new block first moves to startPosition before any horizontal movement or
    /// click is handled.
    /// </summary>
    bool transferingDown = true;

    private void Update()
    {
        if (transferingDown)
        {
			// The step is IceBlockSpawner.transferSpeed per frame and is not scaled by
			// Time.deltaTime, so the drop takes more time at lower frame rates.
			transform.position = Vector3.MoveTowards(transform.position, startPosition, IceBlockSpawner.transferSpeed);
            if (transform.position == startPosition)
            {
                transferingDown = false;
            }
            else
            {
                // Returning here means clicks are ignored until the block has arrived.
                return;
            }
        }

		Movement();
        // A click only counts while the minigame runs; TryCut returning false means no usable
        // overlap, so the whole block becomes a splinter at its current size.
        if (Input.GetMouseButtonDown(0) && MiniGameController.Current.GameIsRunning())
		{
            if (TryCut())
            {
                Destroy(gameObject);
            }
            else
            {
                spawner.SpawnSplinterBlock(transform.position, new Vector2(rect.width, rect.height), isGoingRight, iceBlockSprite, false);
                // Passes blockSpawnDelay to the spawner, because on this path TryCut never called
                // spawner.Spawn.
                spawner.Initialize(IceBlockSpawner.blockSpawnDelay);

                IceScraperAudioManager.PlayMissSound();
                
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Does all calculation for cutting new blocks and spawning them
    /// </summary>
    /// <returns>True if the block was placed on the stack</returns>
    bool TryCut()
    {
        suctionAnimator.SetTrigger("LetGo");
        // Unparenting keeps the suction object alive when this block is destroyed right after
        // TryCut returns.
        suctionAnimator.gameObject.transform.SetParent(null);
        // The rect is rebuilt at the current position because the block has moved since it was set
        // up.
        rect = CreateRect(transform.position, rect.size);
        
        //This checks if the object should be completely destroyed
        if (rect.width > previousBlock.rect.width)
        {
            // A block wider than the one below is kept whole at its current position if either
            // edge of the one below lies strictly inside it and it is at least
            // widthMinimumRequirement wide; otherwise it counts as a miss.
            bool downsizeLeftBound = previousBlock.rectLeftPos > rectLeftPos && previousBlock.rectLeftPos < rectRightPos &&
                rect.width >= IceBlockCalculations.widthMinimumRequirement;

            bool downsizeRightBound = previousBlock.rectRightPos > rectLeftPos && previousBlock.rectRightPos < rectRightPos && 
                rect.width >= IceBlockCalculations.widthMinimumRequirement;

            if (downsizeLeftBound || downsizeRightBound)
            {
                spawner.SpawnBuiltBlock(transform.position, rect.size, iceBlockSprite, rect, false);
                spawner.Spawn();
                return true;
            }
            else
            {
                return false;
            }
        }

        // For the block below at 0..2 and this block at 0.5..2.5, the left edge lies inside, so
        // fitWidth is 1.5 and fitCenter is 1.25.
        float fitWidth = IceBlockCalculations.GetCutRectWidth(rectLeftPos, rectRightPos, previousBlock.rectLeftPos, previousBlock.rectRightPos);
        float fitCenter = IceBlockCalculations.GetCutRectCenter(rectLeftPos, rectRightPos, previousBlock.rectLeftPos, previousBlock.rectRightPos, fitWidth);

        if (fitWidth != IceBlockCalculations.nullFloat && fitCenter != IceBlockCalculations.nullFloat)
        {
            if (IceBlockCalculations.IsWithinPerfectBounds(rectLeftPos, previousBlock.rectLeftPos, previousBlock.rectRightPos))
            {
                spawner.perfectCount++;
                // perfectCount counts consecutive perfect drops and any imperfect fit resets it to
                // 0; the Perfect! text is skipped when the count is exactly 5, while the sound
                // still receives the count.
                if (spawner.perfectCount != 5)
                {
                    ScoreCounter.ShowMessageAtPosition(Camera.main.ScreenToWorldPoint(new Vector3(Screen.width/2, Screen.height/2, Camera.main.nearClipPlane)), 
                        "Perfect!", false, false, ScoreTextSize.Medium);
                }
                IceScraperAudioManager.PlayPerfectSound(spawner.perfectCount);
            }
            else
            {
                spawner.perfectCount = 0;
            }

            // The kept part takes the overlap's width and center but keeps this block's height and
            // y.
            spawner.SpawnBuiltBlock(new Vector3(fitCenter, transform.position.y, transform.position.z), new Vector2(fitWidth, rect.height), iceBlockSprite, rect, false);
            spawner.Spawn();

            float widthSplinters = IceBlockCalculations.GetSplinterRectWidth(rectLeftPos, rectRightPos, previousBlock.rectLeftPos, previousBlock.rectRightPos);
            float centerSplinters = IceBlockCalculations.GetSplinterRectCenter(rectLeftPos, rectRightPos, previousBlock.rectLeftPos, previousBlock.rectRightPos, widthSplinters);

            // A perfect fit leaves no overhang, so both splinter values are the sentinel and no
            // splinter is spawned.
            if (widthSplinters != IceBlockCalculations.nullFloat && centerSplinters !=IceBlockCalculations.nullFloat)
            {
                spawner.SpawnSplinterBlock(new Vector3(centerSplinters, transform.position.y, transform.position.z),
                    new Vector2(widthSplinters, rect.height), isGoingRight, iceBlockSprite, true);
            }
            return true;
        }

        // No overlap on either side, so the caller treats the whole block as a miss.
        return false;
    }

    void Movement()
    {
        if (isGoingRight)
        {
            // MoveTowards toward a point one unit ahead moves iceBlockSpeed times deltaTime per
            // frame, capped at one unit.
            transform.position = Vector3.MoveTowards(transform.position, transform.position + Vector3.right, spawner.iceBlockSpeed * Time.deltaTime);
        }
        else
        {
            transform.position = Vector3.MoveTowards(transform.position, transform.position + Vector3.left, spawner.iceBlockSpeed * Time.deltaTime);
        }

        // The borders only reverse the direction while the game runs, so after it ends the block
        // keeps moving the same way.
        if (MiniGameController.Current.GameIsRunning())
        {
            if (transform.position.x >= IceBlockSpawner.rightBorderPos)
            {
                isGoingRight = false;
            }
            else if (transform.position.x <= IceBlockSpawner.leftBorderPos)
            {
                isGoingRight = true;
            }
        }
    }

    void StartMovement()
    {
        // Ends the drop phase at once, leaving the block where it is; Update then goes straight to
        // horizontal movement.
        transferingDown = false;
    }

    /// <summary>
    /// Must run before the block's first Update, which reads spawner, previousBlock and
    /// startPosition.
    /// </summary>
    public void InitializeIceBlock(IceBlockSpawner setSpawner, IceBlockBuilt setPreviousBlock, bool setIsGoingRight, Vector3 setStartPosition)
    {
        spawner = setSpawner;
        previousBlock = setPreviousBlock;
        isGoingRight = setIsGoingRight;
        startPosition = setStartPosition;
    }
}
