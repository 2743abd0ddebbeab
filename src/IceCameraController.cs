/*
 * Keeps the main camera and a list of follower objects in step with the tower through DOTween
 * moves. MoveCamera shifts them all up by a given distance and activates decorations the camera
 * has passed. ResetCamera tweens everything back to the start height and, when the camera arrives,
 * calls the spawner's DestroyOldBlocks.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class IceCameraController : MonoBehaviour
{
    static Vector3 cameraStartPos = new Vector3(0.0f, 0.0f, -10.0f);

    public IceBlockSpawner spawner;

    public List<GameObject> gameObjectsToFollowCamera = new List<GameObject>();
    public List<IceScraperDecoration> cameraDecorations = new List<IceScraperDecoration>();

    static float cameraSpeed = 0.5f;
    static float cameraSpeedDownward = 1.0f;

    public void MoveCamera(float moveDistance)
    {
        Camera.main.transform.DOLocalMoveY(Camera.main.transform.position.y + moveDistance, cameraSpeed).SetEase(Ease.OutCubic);

        foreach (GameObject g in gameObjectsToFollowCamera)
        {
            g.transform.DOLocalMoveY(g.transform.position.y + moveDistance, cameraSpeed).SetEase(Ease.OutCubic);
        }

        foreach (IceScraperDecoration d in cameraDecorations)
        {
            // This reads the camera position before the tween has moved it, so a decoration
            // activates on the move after the one that crosses its height.
            if (Camera.main.transform.position.y > d.activationPos)
            {
                d.Activate();
            }
        }
    }

    public void ResetCamera()
    {
        // Negative when the camera is above its start height, so adding it moves objects down by
        // the same amount.
        float backDistance = cameraStartPos.y - Camera.main.transform.position.y;

        Camera.main.transform.DOLocalMoveY(Camera.main.transform.position.y + backDistance, cameraSpeedDownward).OnComplete(spawner.DestroyOldBlocks).SetEase(Ease.OutCubic);


        foreach (GameObject g in gameObjectsToFollowCamera)
        {
            g.transform.DOLocalMoveY(g.transform.position.y + backDistance, cameraSpeedDownward).SetEase(Ease.OutCubic);
        }


        //Reset decorations
        foreach (IceScraperDecoration d in cameraDecorations)
        {
            // Clearing the flag lets each decoration activate again in the next round.
            d.hasBeenActivated = false;
        }
    }
}
