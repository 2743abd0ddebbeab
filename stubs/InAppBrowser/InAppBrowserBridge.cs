// Stand-in for the in-app browser plug-in's InAppBrowserBridge: the scene object whose events the
// browser raises; a test raises them by invoking the events (e.g. onJSCallback.Invoke("ping")).
using UnityEngine;
using UnityEngine.Events;

public class InAppBrowserBridge : MonoBehaviour
{
    [System.Serializable]
    public class BrowserJSCallbackEvent : UnityEvent<string> { }

    public BrowserJSCallbackEvent onJSCallback = new BrowserJSCallbackEvent();
}
