/*
 * Spawns landing platforms along one row at a fixed interval and sends each one towards endPoint.
 * The pools of inactive platforms, one for each LandingPlatformType, are static and shared by
 * every row. The first row's Awake creates them, and platforms return themselves to them when
 * their move ends. Platform types and occasional skipped spawns are drawn from RandomPool
 * instances.
 */
using System;
using UnityEngine;

public class FrogLandingPlatformRow : MonoBehaviour
{
    public int score;
    public float spawnTimeInterval;
    public float platformSpeed;
    public Transform endPoint;

    private float nextSpawnTime;
    /// <summary>
    /// Indexed by the integer value of the enum, and sized to the number of enum values.
    /// </summary>
    private static ObjectPool[] objectPools = null;
    private Transform mTransform;
    private int randomPoolSize = 15;
    private RandomPool randomSpawnPool;
    private RandomPool spawnOrNotPool;
    private bool canSkipSpawn;

    private void Awake()
    {
        CreateObjectPools();
        mTransform = transform;
        randomSpawnPool = new RandomPool(randomPoolSize);
        spawnOrNotPool = new RandomPool(100);
    }

    private void Start()
    {
        // Makes the first Update spawn at once; canSkipSpawn starts false, so that first tick
        // always spawns.
        nextSpawnTime = Time.time;
    }

    private void Update()
    {
        if (Time.time >= nextSpawnTime)
        {
            if (spawnOrNotPool.IsEmpty())
            {
                spawnOrNotPool.Refill();
            }
            // A skip is possible only right after a spawn: a drawn number divisible by 7 skips,
            // and the next tick then always spawns, so two skips never happen in a row.
            bool spawnPlatform = canSkipSpawn ? spawnOrNotPool.GetRandomNumber() % 7 != 0 : true;
            if (spawnPlatform)
            {
                SpawnPlatform();
            }
            canSkipSpawn = spawnPlatform;
            nextSpawnTime = Time.time + spawnTimeInterval;
        }
    }

    private void SpawnPlatform()
    {
        LandingPlatformType randomPlatform = GetRandomPlatformType();
        FrogLandingPlatform platform = null;
        if (GetObjectPool(randomPlatform).IsEmpty)
        {
            platform = FrogLandingPlatform.Create(randomPlatform);
        }
        else
        {
            platform = (FrogLandingPlatform)GetObjectPool(randomPlatform).GetObjectFromPool();
        }
        // platformSpeed is passed as the travel duration in seconds.
        platform.MoveBetween(mTransform, endPoint.position, platformSpeed);
    }

    private LandingPlatformType GetRandomPlatformType()
    {
        if (randomSpawnPool.IsEmpty())
        {
            randomSpawnPool.Refill();
        }

        int randomPlatform = randomSpawnPool.GetRandomNumber();
        // Draws of 0, 5, 10 and 13 give the special types; any other number gives a plain leaf.
        if (randomPlatform == 0) return LandingPlatformType.TeaCup;
        else if (randomPlatform == 5) return LandingPlatformType.WaterLilyFlower;
        else if (randomPlatform == 10) return LandingPlatformType.BathRing;
        else if (randomPlatform == 13) return LandingPlatformType.MartiniGlass;
        else return LandingPlatformType.WaterLilyLeaf;
    }

    public static ObjectPool GetObjectPool(LandingPlatformType type)
    {
        return objectPools[(int)type];
    }

    private void CreateObjectPools()
    {
        // Only the first row to wake creates the pools; later rows reuse them.
        if (objectPools == null)
        {
            var values = Enum.GetValues(typeof(LandingPlatformType));
            objectPools = new ObjectPool[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                objectPools[i] = new ObjectPool();
            }
        }
    }

    private void DestroyObjectPools()
    {
        if (objectPools != null)
        {
            for (int i = 0; i < objectPools.Length; i++)
            {
                objectPools[i] = null;
            }
            objectPools = null;
        }
    }

    private void OnDestroy()
    {
        // Because the pools are static, destroying any row clears them for every row.
        DestroyObjectPools();
    }
}
