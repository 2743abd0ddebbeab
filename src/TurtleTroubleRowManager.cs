/*
 * Scrolls the playfield and counts distance. A fixed set of turtle rows moves down as the rabbit
 * flies, and each time enough movement builds up, the last row in the list is moved back to the
 * first slot and reused. SectionCheck counts rows into yards, sections and areas. Those counts
 * decide the yard numbers and flags shown on reused rows and the static areaNumber. At startup it
 * also fills per-area floatie pools.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TurtleTroubleRowManager : MonoBehaviour
{

    public float[] rowYPositions;
    public float rowMoveTime;
    public float spawnTimeInterval;
    public float turtleMoveTime;

    public Transform backgroundImage;
    public float rowDistance;

    private GameObject[] rows;
    private List<GameObject> rowsList;
    private Vector3 lerpEndPos = Vector3.zero;

    private static int rowDirection;

    private Material bgMaterial;
    private float bgHeight;
    private float distanceTraveled = 0;
    private bool addFlags;
    private bool addNumber;

    /// <summary>
    /// Rows per yard, yards per flag section and yards per area.
    /// </summary>
    private static int areaYardLength = 15;
    private static int sectionYardLength = 10;
    private static int yardRowLength = 2;

    public int currentSectionYard;
    public int currentYard;
    public int currentRow;

    public bool preWarmRows = false;

    public bool scaleBackground = false;

    public static int areaLimit = 3;

    public static float rowSpeedIndent = 1.25f;

    /// <summary>
    /// Flips between 0 and 1 on each call, so the first call from the default 0 returns 1. The
    /// field is static and Awake doesn't reset it.
    /// </summary>
    public static int GetRowDirection()
    {
        rowDirection ^= 1;
        return rowDirection;
    }

    private static int floatiesToGenerateOnStartup = 5;

    public static ObjectPool[] areaCommonPools;
    public static ObjectPool[] areaUncommonPools;
    public static ObjectPool[] areaRarePools;

    public float GetRowDistance()
    {
        return rowDistance;
    }
    #region Public list properties

    /// <summary>
    /// Static counters that Awake resets, since statics outlive a scene.
    /// </summary>
    public static int areaNumber = 0;
    public static int sectionNumber = 0;
    public static int yardNumber = 0;

    #endregion

    #region Private list Properties



    #endregion

    #region Editor Accessor Properties



    #endregion

    #region Private Variables



    #endregion

    #region Public methods



    #endregion

    #region Observers




    void Awake()
    {
        yardNumber = 0;
        sectionNumber = 0;
        areaNumber = 0;
        rows = new GameObject[rowYPositions.Length];
        rowsList = new List<GameObject>();

        if (scaleBackground)
        {
            Vector3 limit = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0.0f));
            float limitDouble = limit.x * 2;
            // The width is twice the screen-edge half-width, and the height is twice the width,
            // when the camera is centred on the origin.
            backgroundImage.localScale = new Vector3(limitDouble, limitDouble * 2, 1.0f);
        }

        bgMaterial = backgroundImage.GetComponent<MeshRenderer>().material;
        // Read after any scaling above, so the MoveBackgroundDown divisor matches the scaled quad.
        bgHeight = backgroundImage.GetComponent<MeshRenderer>().bounds.size.y;

        InitPools();
    }

    void Start()
    {
        for (int i = 0; i < rowYPositions.Length; i++)
        {
            GameObject row = Instantiate(Resources.Load("TurtleTrouble/TurtleRow"), new Vector3(0, rowYPositions[i], 0), Quaternion.identity) as GameObject;
            row.GetComponent<TurtleLandingPlatformRow>().Init(turtleMoveTime, spawnTimeInterval, preWarmRows);
            rows[i] = row;
            rowsList.Add(row);
        }
        // Counts each starting row as one row of distance, starting with the entry that is
        // recycled first.
        for (int i = rowYPositions.Length - 1; i > -1; i--)
        {
            SectionCheck();
            RowDecorationsCheck(rowsList[i].GetComponent<TurtleLandingPlatformRow>());
        }
    }
    #endregion

    #region Actions

    public void SetSpeedByMultiplier()
    {
        foreach(GameObject row in rowsList)
        {
            // Move time is turtleMoveTime - 1.25 * (m - 1) for the multiplier integer m. So m = 1
            // keeps the base time and m = 3 takes 2.5 off.
            row.GetComponent<TurtleLandingPlatformRow>().Configure(turtleMoveTime + rowSpeedIndent - (rowSpeedIndent * ScoreCounter.GetMultiplierAsInteger()), spawnTimeInterval);
            row.GetComponent<TurtleLandingPlatformRow>().UpdateCurrentTurtlesSpeed();
        }
    }

    public void MoveGameDown(float speed)
    {

        MoveRowsDown(speed);
        MoveBackgroundDown(speed);
    }
    #endregion

    #region Debugging



    #endregion

    #region Setup & cleanup



    #endregion

    #region Private methods

    private void MoveRowsDown(float speed)
    {
        if (speed > 0)
        {
            for (int i = 0; i < rows.Length; i++)
            {
                if (lerpEndPos != Vector3.zero)
                {
                    transform.position = lerpEndPos;
                }
                // Lerping toward a point one rowDistance lower with t = speed moves a row by
                // rowDistance * speed. For example, 0.05 of a 2-unit gap is 0.1.
                rows[i].transform.position = Vector3.Lerp(rows[i].transform.position, new Vector3(rows[i].transform.position.x, rows[i].transform.position.y - rowDistance, rows[i].transform.position.z), speed);
                lerpEndPos = new Vector3(rows[i].transform.position.x, rows[i].transform.position.y - rowDistance, rows[i].transform.position.z);
            }
            distanceTraveled += speed;
            // Every rowDistance / 2 of accumulated speed reuses one row, and the remainder carries
            // into the next cycle.
            if (distanceTraveled >= rowDistance / 2)
            {
                SectionCheck();
                OnMoveRowsDownCompleted(rowDistance);
                distanceTraveled -= rowDistance / 2;
            }
        }
    }

    private void OnMoveRowsDownCompleted(float distance)
    {
        // The only caller passes rowDistance, so this branch always runs.
        if (distance == rowDistance)
        {
            // The last list entry takes the first slot's y, gets its walls and decorations
            // refreshed, and moves to the list's front.
            GameObject row = rowsList.Last();
            row.transform.position = new Vector3(row.transform.position.x, rowYPositions[0], row.transform.position.z);
            row.GetComponent<TurtleLandingPlatformRow>().SetCorrectWallSection();
            RowDecorationsCheck(row.GetComponent<TurtleLandingPlatformRow>());
            rowsList.Insert(0, rowsList.Last());
            rowsList.RemoveAt(rowsList.Count - 1);
        }
    }

    private void MoveBackgroundDown(float distance)
    {
        if (distance > 0)
        {
            Vector2 cur = bgMaterial.mainTextureOffset;
            float textureDistance = distance / bgHeight;
            // The offset is in background heights: 0.05 units over a 10-unit quad is 0.005,
            // tweened linearly over rowMoveTime.
            bgMaterial.DOOffset(cur + new Vector2(0, textureDistance), rowMoveTime).SetEase(Ease.Linear);
        }
    }

    private void InitPools()
    {
        // One pool per area index from 0 to areaLimit, so four per rarity, each holding five
        // floaties built for its area.
        areaCommonPools = new ObjectPool[areaLimit + 1];
        for (int i = 0; i < areaLimit + 1; i++)
        {
            areaCommonPools[i] = new ObjectPool();
            for (int j = 0; j < floatiesToGenerateOnStartup; j++)
            {
                areaCommonPools[i].AddObjectToPool(TurtleLandingPlatform.Create(transform, TurtleTroubleCommon.MovementDirection.LEFT, TurtleLandingPlatform.Rarity.Common, i));
            }
        }

        areaUncommonPools = new ObjectPool[areaLimit + 1];
        for (int i = 0; i < areaLimit + 1; i++)
        {
            areaUncommonPools[i] = new ObjectPool();
            for (int j = 0; j < floatiesToGenerateOnStartup; j++)
            {
                areaUncommonPools[i].AddObjectToPool(TurtleLandingPlatform.Create(transform, TurtleTroubleCommon.MovementDirection.LEFT, TurtleLandingPlatform.Rarity.Uncommon, i));
            }
        }

        areaRarePools = new ObjectPool[areaLimit + 1];
        for (int i = 0; i < areaLimit + 1; i++)
        {
            areaRarePools[i] = new ObjectPool();
            for (int j = 0; j < floatiesToGenerateOnStartup; j++)
            {
                areaRarePools[i].AddObjectToPool(TurtleLandingPlatform.Create(transform, TurtleTroubleCommon.MovementDirection.LEFT, TurtleLandingPlatform.Rarity.Rare, i));
            }
        }
    }

    private void RowDecorationsCheck(TurtleLandingPlatformRow row)
    {
        // A pending flag or number goes on this row and is then cleared. Rows are reused, so stale
        // decorations are switched off.
        if (addFlags)
        {
            row.mFlags.SetActive(true);
            // The rabbit disables this collider after paying the distance bonus, so it is
            // re-enabled here.
            row.mFlagCollider.SetActive(true);
            addFlags = false;
        }
        else if (row.mFlags.activeSelf)
        {
            row.mFlags.SetActive(false);
        }

        if (addNumber)
        {
            row.mNumberText.text = yardNumber.ToString();
            row.mNumberObject.SetActive(true);
            addNumber = false;
        }
        else if (row.mNumberObject.activeSelf)
        {
            row.mNumberObject.SetActive(false);
        }
    }

    private void SectionCheck()
    {
        // Example: every 2 rows add a yard number, 10 yards (20 rows) add flags, and 15 yards (30
        // rows) advance the area.
        currentRow++;
        if (currentRow == yardRowLength)
        {
            yardNumber++;
            currentRow = 0;
            addNumber = true;
            
            currentYard++;
            if(currentYard == sectionYardLength)
            {
                sectionNumber++;
                currentYard = 0;
                addFlags = true;
            }

            currentSectionYard++;
            // Once areaNumber reaches areaLimit, this counter keeps rising and is never reset.
            if(currentSectionYard == areaYardLength && areaNumber < areaLimit)
            {
                areaNumber++;
                currentSectionYard = 0;
            }
        }
    }



    #endregion

}
