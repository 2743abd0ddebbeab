/*
 * Creates a lobby game group named by the input field's current text.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartGroupButton : MonoBehaviour
{
	public Lobby lobby;
	public InputField inputField;

	public void CreateMatch()
	{
		lobby.CreateGameGroup(inputField.text);
	}
}
