/*
 * Lets UI events print a string to the Unity console.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugUI : MonoBehaviour {
    public void WriteToConsole(string text) {
        Debug.Log(text);
    }
}
