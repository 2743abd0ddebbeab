/*
 * Creates 200 hot dogs from a prefab in Start, wires them to the eater and jaw box, chews each a
 * random number of times, then destroys it. It finally logs every digestTimes entry and their sum
 * divided by 200. Only HotDogPart.Chew is called, so the queued pieces stay in each dog's staging
 * lists.
 */
using System.Collections.Generic;
using UnityEngine;


public class HotDogTester : MonoBehaviour {

    public Eater eater;
    public BoxCollider2D inJawBox;
    public HotDogSounds hotDogSounds;
    public GameObject hotDogPrefab;
    public List<HotDog> hotDogs = new List<HotDog>();
    public List<float> digestTimes = new List<float>();
    static int runs = 200;

	
    void Start () {
        for (int i = 0; i < runs; i++)
        {
            GameObject newHotDogGameObject = Instantiate(hotDogPrefab);
            newHotDogGameObject.GetComponent<HotDog>().inJawBox = inJawBox;
            newHotDogGameObject.GetComponent<HotDog>().eater = eater;
            newHotDogGameObject.transform.position = new Vector3(0, 0, 0);
            hotDogs.Add(newHotDogGameObject.GetComponent<HotDog>());
        }

        foreach (HotDog hotDog in hotDogs)
        {
            // Random.Range(1, 8) gives 1 to 7, and the inclusive loop runs 2 to 8 passes.
            int chews = Random.Range(1, 8);
            for (int j = 0; j <= chews; j++)
            {
                // Each pass chews the first listed piece that still has children.
                for (int i = 0; i < hotDog.mHotDogParts.Count; i++)
                {
                    if (hotDog.mHotDogParts[i].transform.childCount > 0)
                    {
                        hotDog.mHotDogParts[i].GetComponent<HotDogPart>().Chew();
                        break;
                    }
                }
            }
            foreach(GameObject part in hotDog.mHotDogParts)
            {
                Destroy(part);
            }
            Destroy(hotDog.gameObject);
        }
        float sum = 0;
        foreach(float time in digestTimes)
        {
            Debug.Log(time.ToString());
            sum += time;
        }
        // The sum is divided by the run count, not by the list length.
        Debug.Log("Mean is: " + (sum / runs).ToString());

	}
}
