/*
 * Shows the game version, prefixed with "v", in the Text on this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameVersionLabel : MonoBehaviour
{
	void Start ()
	{
		Text versionTextElement = GetComponent<Text>();

        versionTextElement.text = "v" + AnimalFunParkVersion.GameVersion;
	}
}
