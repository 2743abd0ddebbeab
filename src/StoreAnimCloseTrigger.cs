/*
 * Forwards to Store.OnStoreHidden when a store instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreAnimCloseTrigger : MonoBehaviour
{
    public void CallOnStoreHidden()
    {
        if (Store.instance)
        {
            Store.instance.OnStoreHidden();
        }
    }
}
