/*
 * Returns any swirl node that enters this trigger to the node pool, taking fallen nodes out of
 * play.
 */
using UnityEngine;

public class LeavingGameAreaTrigger : MonoBehaviour
{

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(IceSwirlManager.iceSwirlTag))
        {
            IceSwirlNode swirlNode = other.GetComponent<IceSwirlNode>(); ;
            IceSwirlManager.instance.m_swirlNodePool.AddObjectToPool(swirlNode);
        }
    }

}
