/*
 * Spawns one power-up at a time at a random child position, and checks its timer only while the
 * mini-game runs. The first check comes 5 s after Start; later ones come powerUpInterval after
 * each spawn, skipped chance or SetPowerUpOnTrack(false).
 */
using UnityEngine;

public class DrinkSlidePowerUps : MonoBehaviour
{
    public static DrinkSlidePowerUps instance;

    public GameObject[] powerUpTypes;
    public float powerUpInterval;

    private float powerUpTime;
    private Transform[] powerUpPositions;
    private bool powerUpOnTrack;

    private void Start()
    {
        if (!instance)
        {
            instance = this;
        }  

        powerUpTime = Time.time + 5f;
        powerUpPositions = new Transform[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            powerUpPositions[i] = transform.GetChild(i).transform;
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }

    private void Update()
    {
        if (MiniGameController.Current.GameIsRunning())
        {
            if (Time.time >= powerUpTime)
            {
                // While one is still on the track, the chance is skipped and the wait restarts.
                if (!powerUpOnTrack)
                {
                    SpawnPowerUp();
                    SetNextSpawnTime();
                }
                else
                {
                    SetNextSpawnTime();
                }
            }
        }
    }

    void SetNextSpawnTime()
    {
        powerUpTime = Time.time + powerUpInterval;
    }

    void SpawnPowerUp()
    {
        powerUpOnTrack = true;
        Instantiate(powerUpTypes[Random.Range(0, powerUpTypes.Length)], powerUpPositions[Random.Range(0, powerUpPositions.Length)].position, Quaternion.identity);
    }

    public void SetPowerUpOnTrack(bool b)
    {
        powerUpOnTrack = b;
        if(!b)
        {
            // Clearing the flag restarts the wait: with powerUpInterval 10, a power-up collected
            // at t=30 lets the next spawn at t=40.
            SetNextSpawnTime();
        }
    }
}
