/*
 * Listens for messages from the in-app browser's JavaScript bridge and, on the exact message
 * "ping", runs javaScriptCode in the open page.
 */
using UnityEngine;

public class JSExecute : MonoBehaviour
{
    public string javaScriptCode = "alert('pong!')";

    void Start()
    {
        InAppBrowserBridge bridge = FindObjectOfType<InAppBrowserBridge>();

        bridge.onJSCallback.AddListener(OnMessageFromJS);
    }

    void OnMessageFromJS(string jsMessage)
    {
        if ( jsMessage.Equals("ping"))
        {
            Debug.Log("Ping message received!");

            InAppBrowser.ExecuteJS(javaScriptCode);
        }
    }
}
