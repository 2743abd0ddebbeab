/*
 * Writes the saved player level into this object's Text once, at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerLevelLabel : MonoBehaviour {
    void Start() {
        GetComponent<Text>().text = PlayerMemory.Level.ToString();
    }
}
