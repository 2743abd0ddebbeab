/*
 * Writes the saved player name into this object's Text on every enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerNameLabel : MonoBehaviour {
    void OnEnable() {
        GetComponent<Text>().text = PlayerMemory.PlayerName;
    }
}
