/*
 * Button handler that asks the local player instance to disconnect.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisconnectButton : MonoBehaviour
{
	public void Disconnect()
    {
        LocalPlayer.PlayerInstance.Disconnect();
    }
}
