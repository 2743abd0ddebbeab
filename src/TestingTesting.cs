/*
 * Holds an AnimationCurve that can be edited in the Inspector, while Start and Update do nothing.
 */
using UnityEngine;

public class TestingTesting : MonoBehaviour
{
    public AnimationCurve curve;
    
    void Start()
    {
        
    }

    void Update()
    {
    }
}
