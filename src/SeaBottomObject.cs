/*
 * A pooled sea-bottom decoration that moves down with the scroll speed while the eel moves. It
 * returns itself to its pool once it falls below y = -8.
 */
using UnityEngine;

public class SeaBottomObject : MonoBehaviour, IPoolable
{
    Transform mTransform;
    GameObject mGameObject;

    void Start()
    {
        mTransform = transform;
        mGameObject = gameObject;
        // Stripping "(Clone)" makes the name equal the prefab name, which is the key used for its
        // pool.
        mGameObject.name = mGameObject.name.Replace("(Clone)", string.Empty);
    }

    void Update()
    {
        if(ElectricEel.Instance.IsMoving())
            mTransform.position += Vector3.up * SeaBottomScroller.ScrollSpeed * Time.deltaTime;

        if(mTransform.position.y < -8f)
            SeaBottomScroller.ReturnToPool(this, mGameObject.name);
    }

    public void Activate()
    {
        mGameObject.SetActive(true);
    }

    public void Deactivate()
    {
        mGameObject.SetActive(false);
    }
}
