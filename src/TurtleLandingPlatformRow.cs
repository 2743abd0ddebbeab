/*
 * A lane that spawns floating platforms on a timer and sends them from one side to an end point on
 * the other. Awake places the row at x -5 or 5 from the row manager's direction and puts the end
 * point 10 units across. It also shows the wall section for the area and measures the row length.
 * Init and Configure pick a move time near the requested one and derive the spawn interval from
 * it, and Update then spawns on that interval from the manager's per-area pools or by creating
 * platforms. PreWarm fills the lane up front, and UpdateCurrentTurtlesSpeed retimes platforms
 * already moving.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class TurtleLandingPlatformRow : MonoBehaviour, IPoolable {

	public float spawnTimeInterval;
	public Transform endPoint;
	public GameObject mFlags;
	public GameObject mFlagCollider;
	public GameObject mNumberObject;
	public Text mNumberText;
	public List<GameObject> wallSections;

	private float nextSpawnTime;
	private GameObject mGameObject;
	private Transform mTransform;
	private TurtleTroubleCommon.MovementDirection movementDirection;
	public float turtleMoveTime;

	private float turtleMoveTimeMin;
	private float turtleMoveTimeMax;

	private float currentTurtleMoveTime;

	private bool spawnedLastTime;
	
	private float rowLength;

	private void Awake()
	{

		// Direction 0 means platforms move right from x -5; any other value means left from x 5.
		// Flags, number and walls are centred on world x 0 either way.
		if(TurtleTroubleRowManager.GetRowDirection() == 0)
		{
			transform.position = new Vector3(-5, transform.position.y, transform.position.z);
			endPoint.transform.localPosition = new Vector3(10, 0f, 0f);
			mFlags.transform.position = new Vector3(0f, mFlags.transform.position.y, mFlags.transform.position.z);
			mNumberObject.transform.position = new Vector3(0f, mNumberObject.transform.position.y, mNumberObject.transform.position.z);
			movementDirection = TurtleTroubleCommon.MovementDirection.RIGHT;
		}
		else
		{
			transform.position = new Vector3(5, transform.position.y, transform.position.z);
			endPoint.transform.localPosition = new Vector3(-10, 0f, 0f);
			mFlags.transform.position = new Vector3(0f, mFlags.transform.position.y, mFlags.transform.position.z);
			mNumberObject.transform.position = new Vector3(0f, mNumberObject.transform.position.y, mNumberObject.transform.position.z);
			movementDirection = TurtleTroubleCommon.MovementDirection.LEFT;
		}

		SetCorrectWallSection();

		foreach (GameObject w in wallSections)
		{
			w.transform.position = new Vector3(0f, w.transform.position.y, w.transform.position.z);
		}

		// Configure divides by this, so it needs Awake to have run first; with unit scale it is
		// 10.
		rowLength = Vector3.Distance(transform.position, endPoint.transform.position);

		mGameObject = this.gameObject;
		mTransform = transform;

	}

	public void Init(float turtleMoveTime, float spawnTimeInterval, bool preWarm)
	{
		Configure(turtleMoveTime, spawnTimeInterval);

		if (preWarm)
		{
			PreWarm();
		}

	}

	public void Configure(float turtleMoveTime, float spawnTimeInterval)
	{

		this.turtleMoveTime = turtleMoveTime;

		// The move time is jittered by rowSpeedIndent each way, so rows set up with the same value
		// can run at different speeds.
		turtleMoveTimeMin = turtleMoveTime - TurtleTroubleRowManager.rowSpeedIndent;

		turtleMoveTimeMax = turtleMoveTime + TurtleTroubleRowManager.rowSpeedIndent;

		currentTurtleMoveTime = Random.Range(turtleMoveTimeMin, turtleMoveTimeMax);
		// The interval scales with move time per unit of row length. Example: a drawn move time of
		// 5 on a 10-unit row with spawnTimeInterval 2 gives 5 / 10 * 2 = 1 second.
		this.spawnTimeInterval = (currentTurtleMoveTime / rowLength) * spawnTimeInterval;
	}

	private void Start()
	{
		// The first spawn happens on the first Update.
		nextSpawnTime = Time.time;
	}

	private void Update()
	{
		if (Time.time >= nextSpawnTime)
		{

			SpawnTurtle();

			nextSpawnTime = Time.time + spawnTimeInterval;
		}
	}

	private void SpawnTurtle()
	{
		// A spawn happens with 85% chance, and always when the previous tick skipped, so two gaps
		// never come in a row.
		if (Random.Range(0, 100) < 85 || !spawnedLastTime)
		{


			TurtleLandingPlatform tp = null;

			TurtleLandingPlatform.Rarity rarity = TurtleTroubleFloaties.getRarity();
			
			// Each rarity has its own pool per area; a pooled platform needs Init again to
			// reattach to this row.
			switch (rarity)
			{
				case TurtleLandingPlatform.Rarity.Rare:
					if (TurtleTroubleRowManager.areaRarePools[TurtleTroubleRowManager.areaNumber].IsEmpty)
					{
						tp = TurtleLandingPlatform.Create(transform, movementDirection, rarity);

					}
					else
					{
						tp = (TurtleLandingPlatform)TurtleTroubleRowManager.areaRarePools[TurtleTroubleRowManager.areaNumber].GetObjectFromPool();
						tp.Init(transform, movementDirection);
					}
					break;
				case TurtleLandingPlatform.Rarity.Uncommon:
					if (TurtleTroubleRowManager.areaUncommonPools[TurtleTroubleRowManager.areaNumber].IsEmpty)
					{
						tp = TurtleLandingPlatform.Create(transform, movementDirection, rarity);

					}
					else
					{
						tp = (TurtleLandingPlatform)TurtleTroubleRowManager.areaUncommonPools[TurtleTroubleRowManager.areaNumber].GetObjectFromPool();
						tp.Init(transform, movementDirection);
					}
					break;
				default:
					if (TurtleTroubleRowManager.areaCommonPools[TurtleTroubleRowManager.areaNumber].IsEmpty)
					{
						tp = TurtleLandingPlatform.Create(transform, movementDirection, rarity);

					}
					else
					{
						tp = (TurtleLandingPlatform)TurtleTroubleRowManager.areaCommonPools[TurtleTroubleRowManager.areaNumber].GetObjectFromPool();
						tp.Init(transform, movementDirection);
					}
					break;
			}

			// Each platform, new or recycled, starts at this row's origin and heads to the end
			// point in currentTurtleMoveTime.
			tp.MoveBetween(mTransform, endPoint.position, currentTurtleMoveTime, movementDirection);

			spawnedLastTime = true;
		}
		else
		{
			spawnedLastTime = false;
		}

	}
	
	public void SetCorrectWallSection()
	{
		// Areas beyond the list reuse the last wall section.
		if (TurtleTroubleRowManager.areaNumber < wallSections.Count)
		{
			foreach (GameObject w in wallSections)
			{
				w.SetActive(false);
			}
			wallSections[TurtleTroubleRowManager.areaNumber].SetActive(true);
		}
		else
		{
			foreach (GameObject w in wallSections)
			{
				w.SetActive(false);
			}
			wallSections[wallSections.Count - 1].SetActive(true);
		}
	}

	public void Activate()
	{
		mGameObject.SetActive(true);
		// Every direct child is toggled together with the row.
		foreach (Transform _child in transform)
		{
			_child.gameObject.SetActive(true);
		}
	}
	
	public void Deactivate()
	{
		foreach (Transform _child in transform)
		{
			_child.gameObject.SetActive(false);
		}
		mGameObject.SetActive(false);
	}

	public void PreWarm()
	{
		nextSpawnTime = 0;

		float sti = spawnTimeInterval;

		// Enough platforms to cover one crossing. Example: move time 5 and interval 1 give 5 new
		// platforms.
		int numToFill = Mathf.FloorToInt(currentTurtleMoveTime / sti);

		for (int i = 0; i < numToFill; i++)
		{
			TurtleLandingPlatform.Rarity rarity = TurtleTroubleFloaties.getRarity();

			TurtleLandingPlatform.Create(transform, movementDirection, rarity);
		}

		// Active platforms already under the row are included and are placed again by the loop
		// below.
		TurtleLandingPlatform[] platforms = GetComponentsInChildren<TurtleLandingPlatform>();

		for (int i = 0; i < platforms.Length; i++)
		{
			// Each platform is fast-forwarded by one more interval than the last, spreading them
			// across the lane. One whose offset reaches the move time would already be past the
			// end, so it goes straight to its pool. Example: move time 5 and interval 1 give
			// offsets 1, 2, 3 and 4 in use, and the fifth is pooled.
			if (sti < currentTurtleMoveTime)
			{
				platforms[i].MoveBetween(mTransform, endPoint.position, currentTurtleMoveTime, movementDirection);
				platforms[i].UpdateMoveBetweenTime(mTransform, endPoint.position, currentTurtleMoveTime, sti);
			}
			else
			{
				switch (platforms[i].mRarity)
				{
					case TurtleLandingPlatform.Rarity.Rare:
						TurtleTroubleRowManager.areaRarePools[platforms[i].mAreaClass].AddObjectToPool(platforms[i]);
						break;
					case TurtleLandingPlatform.Rarity.Uncommon:
						TurtleTroubleRowManager.areaUncommonPools[platforms[i].mAreaClass].AddObjectToPool(platforms[i]);
						break;
					default:
						TurtleTroubleRowManager.areaCommonPools[platforms[i].mAreaClass].AddObjectToPool(platforms[i]);
						break;
				}
			}

			sti += spawnTimeInterval;
		}
	}

	public void UpdateCurrentTurtlesSpeed()
	{
		TurtleLandingPlatform[] platforms = GetComponentsInChildren<TurtleLandingPlatform>();

		for (int i = 0; i < platforms.Length; i++)
		{
			// Passes the row origin as start and the current move time, so each platform's new
			// duration follows its remaining distance.
			platforms[i].SpeedUpdate(transform.position, endPoint.position, currentTurtleMoveTime);
		}
	}
}
