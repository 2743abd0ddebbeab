/*
 * Turns the Android back button into an inspector-wired event. The component is registered with
 * AndroidBackButtonListener only while enabled, and invoking it raises androidBackEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class ReactToAndroidBackButton : MonoBehaviour, IAndroidBackButtonHandler {
    [System.Serializable]
    public class AndroidBackEvent : UnityEvent { }
    public AndroidBackEvent androidBackEvent;

    void OnEnable() {
        AndroidBackButtonListener.NotifyMe(this);
    }

    void OnDisable() {
        AndroidBackButtonListener.RemoveMe(this);
    }

    public void HandleAndroidBackButton() {
        if(androidBackEvent != null) {
            androidBackEvent.Invoke();
        }
    }
}
