/*
 * Points the googly eyes at the chosen object once, when the scene starts.
 */
using UnityEngine;

public class CrabLooker : MonoBehaviour {
    public GooglyEyes eyes;
    public GameObject objectToLookAt;

    void Start() {
        eyes.LookAtSpecificEyeTarget(objectToLookAt.transform);
    }
}
