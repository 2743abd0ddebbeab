/*
 * Drives a single seed or popped piece in the popcorn game. Tapping a seed scores a point, swaps
 * it for a random popped piece that bursts outward, and destroys the seed; the seed's OnDestroy
 * then tells its container one seed is gone. While the game runs and the piece belongs to the
 * controller's current container, Update marks pieces that leave the bag as spilled and later
 * removes them. Taps stop working after the last seed pops or the time bar runs out.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.Collections.Generic;

public class Popcorn : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public PopcornType type;

    private Transform mTransform;
    private Rigidbody2D mRigidbody;
    private PopcornContainer popcornContainer;
    private Collider2D mCollider;    
    private bool isWasted = false;
    private bool checkforSpill = false;
	private bool initPerformed = false;
    private float popForce = 4.0f;
    private float popDirectionalForce = 5.0f;
    private bool allowClick = true;

    public static Popcorn CreateSeed()
    {
        GameObject popcornSeedLargeObject = ((GameObject)GameObject.Instantiate(Resources.Load("PopcornPopper/PopcornSeedLarge")));
        Popcorn popcornComp = popcornSeedLargeObject.GetComponent<Popcorn>();
        popcornComp.Init();

        return popcornComp;
    }

    public static Popcorn CreateRandomPopcorn()
    {
        // Integer Range excludes 5, so one of PopcornLarge1 to PopcornLarge4 is loaded.
        int randomIndex = UnityEngine.Random.Range(1, 5);
        GameObject popcornLargeObject = ((GameObject)GameObject.Instantiate(Resources.Load("PopcornPopper/PopcornLarge" + randomIndex)));
        Popcorn popcornComp = popcornLargeObject.GetComponent<Popcorn>();
		popcornComp.Init();
        return popcornComp;
    }

	/// <summary>
	/// The factories call Init right after Instantiate, so the cached transform is ready for the
	/// setters before Start runs. The flag stops the later Start call from subscribing
	/// DontAllowClick twice.
	/// </summary>
	void Init()
	{
		if(!initPerformed)
		{
			mTransform = transform;
			mRigidbody = GetComponent<Rigidbody2D>();
			mCollider = GetComponent<Collider2D>();

            PopcornPopperGameController.Instance.lastSeedPoppedEvent += DontAllowClick;
			TimeBar.timeoutEvent += DontAllowClick;

			initPerformed = true;
		}
	}
	
    void Start()
    {
		Init();
        checkforSpill = true;
    }

    void Update()
    {
        if (initPerformed && ShouldCheckForSpill)
        {
            if (isWasted == false)
            {
                if (mCollider.IsTouching(popcornContainer.insideAreaCollider) == false && // Touching trigger area
                    popcornContainer.insideAreaCollider.bounds.Contains(mTransform.position) == false && // Is located within trigger area
                    mTransform.position.y < 2.85f) // If the area popcorn is spilled
                {
                    isWasted = true;
                    Vector3 scoreCounterMessagePosition = Camera.main.WorldToViewportPoint(mTransform.position);
                    // The message goes to the left or right fifth of the screen, by which half the
                    // piece is in; viewport x 0.3 becomes 0.2.
                    scoreCounterMessagePosition.x = (scoreCounterMessagePosition.x < 0.5f) ? 0.2f : 0.8f;
                    ScoreCounter.ShowMessageAtPosition(Camera.main.ViewportToWorldPoint(scoreCounterMessagePosition), "Spill!", true, false, ScoreTextSize.Medium);
                }
            }
            else if (Mathf.Abs(mTransform.position.x) > 5.5f)
            {
                Destroy(gameObject);
            }
            else if (mTransform.position.y < -5.0f)
            {
                Destroy(gameObject);
            }
        }
    }

    public bool ShouldCheckForSpill
    {
        get
        {
            // Check for spill if game is running and popcorn are in the right popcorn bag
            return MiniGameController.Current.GameIsRunning() && checkforSpill &&
                PopcornPopperGameController.Instance.popcornContainer == popcornContainer;
        }
        // The setter changes only the flag; the game-running and container conditions still apply.
        set{ checkforSpill = value; }
    }

    public void DontAllowClick()
    {
        allowClick = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (allowClick)
        {
            if (type == PopcornType.Seed)
            {
                OnClickedSeed(eventData);
            }
            else
            {
                OnClickedPopcorn(eventData);
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }

    public void OnClickedSeed(PointerEventData eventData)
    {
        ScoreCounter.UpdateCounter(1, false, false);
        ScoreCounter.ShowScoreNotificationAtPosition(transform.position, ScoreTextSize.Medium);
        PopCornAudio.PlayPopSfx();
        Popcorn popcorn = CreateRandomPopcorn();
        popcorn.SetPosition(mTransform.position);
        popcorn.SetRandomRotation();
        popcorn.SetParent(mTransform.parent);
        popcorn.SetAsPartOfContainer(popcornContainer);
        // The coroutine runs on the new piece, so it survives the seed being destroyed on the next
        // line.
        popcorn.StartCoroutine(popcorn.Pop(mTransform.up));
        Destroy(gameObject);
    }

    public void OnClickedPopcorn(PointerEventData eventData)
    {
    }

    public void SetRandomRotation()
    {
        float randomZ = UnityEngine.Random.Range(0f, 360f);
        mTransform.rotation = Quaternion.Euler(0, 0, randomZ);
    }

    public void SetPosition(Vector3 position)
    {
        mTransform.position = position;
    }

    public void SetParent(Transform parent)
    {
        mTransform.parent = parent;
    }

    public void SetAsPartOfContainer(PopcornContainer container)
    {
        popcornContainer = container;
    }

    public IEnumerator Pop(Vector2 forceDirection)
    {
        // From() grows the piece from the small scale up to its prefab scale over half a second.
        mTransform.DOScale(new Vector3(0.05f, 0.05f, 1f), 0.5f).From().SetEase(Ease.OutBack);
        ExplosionAtPoint.Create(mTransform.position, 2, popForce, LayerMask.NameToLayer("Collision"));
        // The directional impulse waits one frame; the explosion's Start, which applies its push,
        // also runs on that next frame.
        yield return null;
        mRigidbody.AddForceAtPosition(forceDirection * popDirectionalForce, mTransform.position, ForceMode2D.Impulse);
    }

	public void OnDestroy()
    {	
		if(PopcornPopperGameController.Instance != null)
		{
            PopcornPopperGameController.Instance.lastSeedPoppedEvent -= DontAllowClick;
		}

        TimeBar.timeoutEvent -= DontAllowClick;

        // Only seeds report here, so seeds destroyed by DeleteAllPopcorn also lower the
        // container's seed count.
        if (popcornContainer != null && type == PopcornType.Seed)
        {
           popcornContainer.OnDestroyedSeed();
        }   
    }



}
