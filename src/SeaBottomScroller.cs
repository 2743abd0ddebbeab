/*
 * Generates and scrolls the sea bottom. Two coroutines spawn decorations near the top-left and
 * top-right of the view, and a third scrolls the water textures. Objects are pooled by prefab name
 * and reused before any new ones are instantiated. Spawning and caustic scrolling advance only
 * while the eel moves, and the speeds rise with the score multiplier.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SeaBottomScroller : MonoBehaviour
{
    public GameObject[] leftSideObjects, rightSideObjects, anySideObjects;
    public AnimateMultipleExposedUV causticsAnimator;

    Vector3 leftSpawnPoint, rightSpawnPoint;
    float maxDistFromSpawnPoint;
    Transform mTransform;

    static SeaBottomScroller instance = null;
    Dictionary<string, ObjectPool> objectPools;

    private void Awake()
    {
        instance = this;
        mTransform = transform;

        CalculateSpawnPointsAndMaxDistance();
        objectPools = new Dictionary<string, ObjectPool>();
        // Dictionary.Add throws on duplicate keys, so prefab names must be unique across all three
        // arrays.
        CreateObjectPoolsFor(leftSideObjects);
        CreateObjectPoolsFor(rightSideObjects);
        CreateObjectPoolsFor(anySideObjects);
    }

    void Start()
    {
        StartCoroutine(GenerateSeaBottomObjects(leftSpawnPoint, CreateListFrom(leftSideObjects, anySideObjects)));
        StartCoroutine(GenerateSeaBottomObjects(rightSpawnPoint, CreateListFrom(rightSideObjects, anySideObjects)));
        StartCoroutine(AnimateCaustics());
    }

    public static float ScrollSpeed
    {
        get
        {
            // The speed is -1, -1.5 or -2 units per second for the base, x2 and x3 multipliers.
            // The negative sign moves objects downward.
            float scrollSpeed = -1;
            switch(ScoreCounter.GetMultiplier())
            {
                case ScoreMultiplier.x2: return scrollSpeed * 1.5f;
                case ScoreMultiplier.x3: return scrollSpeed * 2f;
                default: return scrollSpeed;
            }
        }
    }

    public static void ReturnToPool(SeaBottomObject seaBottomObject, string objName)
    {
        // The name must be one of the prefab names, or the dictionary lookup throws.
        if(instance != null)
            instance.objectPools[objName].AddObjectToPool(seaBottomObject);
    }

    void CreateObjectPoolsFor(GameObject[] objects)
    {
        for (int i = 0; i < objects.Length; i++)
            objectPools.Add(objects[i].name, new ObjectPool());
    }

    List<GameObject> CreateListFrom(GameObject[] objects1, GameObject[] objects2)
    {
        var objects = new List<GameObject>();
        objects.AddRange(objects1);
        objects.AddRange(objects2);
        return objects;
    }

    void CalculateSpawnPointsAndMaxDistance()
    {
        var bottomLeft = Camera.main.ViewportToWorldPoint(Vector3.zero).ZeroZValue();
        var bottomRight = Camera.main.ViewportToWorldPoint(Vector3.right).ZeroZValue();
        var distW = bottomRight.x - bottomLeft.x;
        // The spawn points sit 10% of the view width inside each bottom corner and are then lifted
        // to y = 6. For example, a view from x -5 to 5 gives spawn points (-4,6) and (4,6) and a
        // spread of up to 1 unit.
        maxDistFromSpawnPoint = distW * 0.1f;
        leftSpawnPoint = bottomLeft + Vector3.right * maxDistFromSpawnPoint;
        rightSpawnPoint = bottomRight - Vector3.right * maxDistFromSpawnPoint;
        rightSpawnPoint.y = leftSpawnPoint.y = 6;
    }

    IEnumerator AnimateCaustics()
    {
        // At least two texture properties are needed. The first is the distortion texture, which
        // always scrolls diagonally, and the second is the caustics texture, which scrolls only
        // while the eel moves.
        var distortionPropertyName = causticsAnimator.textureProperties[0];
        var causticsPropertyName = causticsAnimator.textureProperties[1];

        while(true)
        {
            SetWaterTexture(distortionPropertyName, Vector2.one * Time.deltaTime);
            if(ElectricEel.Instance.IsMoving())
                SetWaterTexture(causticsPropertyName, GetCausticsOffset());
            yield return null;
        }
    }

    Vector2 GetCausticsOffset()
    {
        switch(ScoreCounter.GetMultiplier())
        {
            case ScoreMultiplier.x2: return Vector2.up * 0.4f * Time.deltaTime;
            case ScoreMultiplier.x3: return Vector2.up * 0.65f * Time.deltaTime;
            default: return Vector2.up * 0.25f * Time.deltaTime;
        }
    }

    void SetWaterTexture(string textureName, Vector2 offsetIncrease)
    {
        var texProp = causticsAnimator.GetTexturePropertyBlock(textureName);
        texProp.z += offsetIncrease.x;
        texProp.w += offsetIncrease.y;
        // The offsets wrap back into the 0 to 1 range, so 0.98 + 0.05 becomes 0.03.
        if(texProp.z >= 1) texProp.z -= 1;
        if(texProp.w >= 1) texProp.w -= 1;
        causticsAnimator.SetTexturePropertyBlock(textureName, texProp);
    }

    IEnumerator GenerateSeaBottomObjects(Vector3 spawnPoint, List<GameObject> spawns)
    {
        // The interval between spawns is random between 1 and 4 seconds. The timer counts down
        // only while the eel moves.
        var waitTime = new Vector2(1f, 4f);
        var timer = Random.Range(waitTime.x, waitTime.y);

        var randomPool = new RandomPool(spawns.Count * 3);

        while(true)
        {
            if(ElectricEel.Instance.IsMoving())
            {
                timer -= Time.deltaTime;
                if(timer <= 0)
                {
                    if(randomPool.IsEmpty())
                        randomPool.Refill();
                    // Integer division by three maps each group of three drawn values to one entry
                    // of spawns, so 7 / 3 picks entry 2.
                    var randomIndex = randomPool.GetRandomNumber() / 3;
                    var distFromSpawnPoint = Random.Range(0, maxDistFromSpawnPoint);
                    CreateObjectAtDistanceFromPoint(spawnPoint, distFromSpawnPoint, spawns[randomIndex]);
                    timer = Random.Range(waitTime.x,waitTime.y);
                }
            }

            yield return null;
        }
    }

    void CreateObjectAtDistanceFromPoint(Vector3 point, float distance, GameObject obj)
    {
        // This is a random direction scaled to the drawn distance. A zero vector normalizes to
        // zero, which places the object exactly on the spawn point.
        Vector3 generatedDist = new Vector3(Random.Range(-1f,1f), Random.Range(-1f, 1f));
        point += generatedDist.normalized * distance;

        Transform objTransform = null;
        // A pooled instance is reused when one is available. Otherwise a new one is created under
        // this transform.
        if(objectPools[obj.name].IsEmpty)
            objTransform = Instantiate(obj, mTransform, false).transform;
        else
            objTransform = (objectPools[obj.name].GetObjectFromPool() as SeaBottomObject).transform;

        objTransform.localPosition = point;
        objTransform.localScale = Vector3.one * Random.Range(0.65f, 1f);
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
