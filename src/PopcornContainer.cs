/*
 * Runs one popcorn bag: it slides in and out with DOTween, fills itself with seeds, counts the
 * popped pieces inside it and tells PopcornPopperGameController when its last seed is gone.
 * nrofSeeds rises in SpawnPopcorn and falls through OnDestroyedSeed, which each seed calls from
 * its OnDestroy.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class PopcornContainer : MonoBehaviour
{
    public SpawningArea popcornSpawningArea;
    public PolygonCollider2D insideAreaCollider;
    public Transform popcornGroup;
    private PopcornMonkey monkey;
    private Tween moveTween;
    private int nrofSeeds = 0;
	private bool initialized = false;

    public static PopcornContainer Create()
    {
        GameObject popcornBagObject = ((GameObject)GameObject.Instantiate(Resources.Load("PopcornPopper/PopcornBag")));
        PopcornContainer container = popcornBagObject.GetComponent<PopcornContainer>();
		container.Init();
        return container;
    }

	void Start()
	{
		Init();
	}

	/// <summary>
	/// Create calls Init straight away so monkey is set before Start; the flag stops Start from
	/// doing it again.
	/// </summary>
	void Init()
	{
		if(initialized == false)
		{
			monkey = GetComponentInChildren<PopcornMonkey>();
			initialized = true;
		}
	}
    
    public void MoveIn(System.Action onComplete)
    {
        // With From(), the bag starts at world point (-8, 0, 0) and slides back to where it was
        // placed.
        moveTween = transform.DOMove(Vector3.right * -8f, 0.5f).From().SetEase(Ease.OutBack);
        if (onComplete != null)
        {
            moveTween.OnComplete(() => { onComplete(); });
        }
    }

    public void MoveOut(System.Action onComplete)
    {
        monkey.eyes.SetEyeBehaviour(EyeBehaviour.Manual);
        monkey.eyes.LookAtDirection(Vector2.right);
        PopCornAudio.PlayMonkeyOutSfx();
        Popcorn[] popcorns = popcornGroup.GetComponentsInChildren<Popcorn>();
        for (int i = 0; i < popcorns.Length; i++)
        {
            // Turning off spill checks stops popcorn carried out with the bag from being counted
            // as spilled.
            popcorns[i].ShouldCheckForSpill = false;
        }

        // Targets the absolute world point (8, 0, 0), not an offset from the current position.
        moveTween = transform.DOMove(Vector3.right * 8f, 0.5f);
        if (onComplete != null)
        {
            moveTween.OnComplete(() => { onComplete(); });
        }
    }

    public void ShowMonkey()
    {
        monkey.Appear();
    }

    public int SpawnPopcorn(int wantedAmount)
    {
        // The area may return fewer positions than asked for. The count grows only by seeds
        // actually made, and the return value is the running total, not this call's count.
        List<Vector3> positions = popcornSpawningArea.GetRandomPositionsWithoutOverlap(wantedAmount, Vector2.one * 0.4f);        
        for(int i = 0; i < positions.Count; i++)
        {
            Popcorn popcornScript = Popcorn.CreateSeed();
            popcornScript.SetPosition(positions[i]);
            popcornScript.SetRandomRotation();
            popcornScript.SetParent(popcornGroup);
            popcornScript.SetAsPartOfContainer(this);
            nrofSeeds++;
        }

        PopCornAudio.PlayPopcornPourSfx();
        return nrofSeeds;
    }

    public int CountPopcornInContainer()
    {
        int cnt = 0;
        Popcorn[] populatedPopcorn = popcornGroup.GetComponentsInChildren<Popcorn>();

        for (int i = 0; i < populatedPopcorn.Length; i++)
        {
            if (populatedPopcorn[i].type == PopcornType.Popped)
            {
                // Uses the collider's axis-aligned bounds, not its polygon shape, and counts
                // popped pieces only, never seeds.
                if (insideAreaCollider.bounds.Contains(populatedPopcorn[i].transform.position))
                {
                    cnt++;
                }
            }
        }

        return cnt;
    }

    public void DeleteAllPopcorn()
    {
        Popcorn[] populatedPopcorn = popcornGroup.GetComponentsInChildren<Popcorn>();

        for (int i = 0; i < populatedPopcorn.Length; i++)
        {
            Destroy(populatedPopcorn[i].gameObject);
        }
    }

    public void OnDestroyedSeed()
    {
        nrofSeeds--;
        // Fires only when the count lands exactly on zero.
        if (nrofSeeds == 0 && PopcornPopperGameController.Instance != null)
        {
            PopcornPopperGameController.Instance.OnDestroyedLastSeed();
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.C))
        {
            CountPopcornInContainer();
        }
    }
    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube(insideAreaCollider.bounds.center, insideAreaCollider.bounds.size);
    }
}
