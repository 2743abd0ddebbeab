/*
 * A gold coin is collected when the crab comes within about 0.71 units in the XY plane. Collecting
 * it plays a sound, adds 50 points, shows a message and returns the coin to its pool.
 */
using UnityEngine;

public class GoldCoin : MonoBehaviour
{
    Transform mTransform;
    SeaBottomObject mSeaBottomObject;
    Vector3 maxMsgPos;
    float limit;

    void Start()
    {
        mTransform = transform;
        mSeaBottomObject = GetComponent<SeaBottomObject>();
        // The limit is the squared distance 0.25 + 0.25 = 0.5.
        limit = new Vector3(0.5f,0.5f,0).sqrMagnitude;
        // This is the bottom-right corner of the view, moved 1.15 units left and up. The message's
        // x is kept at or left of it, and its y at or above it.
        maxMsgPos = Camera.main.ViewportToWorldPoint(Vector3.right) - Vector3.right*1.15f + Vector3.up * 1.15f;
    }

    void Update()
    {
        var diff = (mTransform.position - RingBearerCrab.Transform.position).ZeroZValue();
        if(diff.sqrMagnitude <= limit)
        {
            AudioCollection.PlaySoundFromCollection("GoldCoin", 0);
            ScoreCounter.UpdateCounter(50, false, false);
            ScoreCounter.ShowMessageAndScoreAtPosition(GetMessagePosition(), "Found Gold!", false, ScoreTextSize.Medium);
            // The pool is keyed by the object's name. SeaBottomObject strips "(Clone)" from it so
            // the name matches the prefab name.
            SeaBottomScroller.ReturnToPool(mSeaBottomObject, mTransform.name);
        }
    }

    Vector3 GetMessagePosition()
    {
        var pos = mTransform.position;
        pos.x = Mathf.Min(pos.x, maxMsgPos.x);
        pos.y = Mathf.Max(pos.y, maxMsgPos.y);
        return pos;
    }
}
