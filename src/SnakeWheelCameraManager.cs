/*
 * Moves and zooms the scene camera with DOTween through static methods on its one instance. It
 * moves between a game position recorded in Awake and a betting position lower on y, and zooms to
 * 75% size while the wheel slows down. Each method does nothing when no instance exists.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class SnakeWheelCameraManager : MonoBehaviour
{
    private static SnakeWheelCameraManager instance = null;

    Transform mTransform;

    Vector3 bettingAreaPos;
    Vector3 gameAreaPos;

    Camera mCamera;

    float normalCamSize;

    private void Awake()
    {
        instance = this;

        mTransform = transform;
        gameAreaPos = mTransform.position;
        bettingAreaPos = gameAreaPos;
        // The betting position keeps the starting x and z and changes only y.
        bettingAreaPos.y = -6.3f;

        mCamera = GetComponent<Camera>();

        normalCamSize = mCamera.orthographicSize;
    }

    private void Update()
    {
        // Z zooms back out only while zoomed in, so repeated presses do not shift the camera
        // further.
        if (Input.GetKeyDown(KeyCode.Z) && mCamera.orthographicSize < normalCamSize)
        {
            ZoomOut();
        }
    }

    public static void ZoomIn(float time)
    {
        if (instance != null)
        {
            instance.mCamera.DOOrthoSize(instance.normalCamSize * .75f, time).SetEase(Ease.OutQuad);
            // DOBlendableMoveBy is relative, so this +0.75 and the -0.75 in ZoomOut cancel when
            // called in pairs.
            instance.mTransform.DOBlendableMoveBy(Vector3.up *.75f, time).SetEase(Ease.OutQuad);
        }
    }

    public static void ZoomOut()
    {
        if (instance != null)
        {
            instance.mCamera.DOOrthoSize(instance.normalCamSize, .5f).SetEase(Ease.OutCubic);
            instance.mTransform.DOBlendableMoveBy(Vector3.up * -.75f, .5f).SetEase(Ease.OutCubic);
        }
    }

    public static void GoToBettingArea(System.Action onComplete)
    {
        if (instance != null)
        {
            // The betting UI slides to anchored y 0 alongside the camera move; GoToGameArea slides
            // it back to -380.
            SnakeWheelGameController.BettingAreaRect.DOAnchorPosY(0f, .5f).SetEase(Ease.InOutSine);
            // onComplete fires when the camera tween ends, not the UI tween; both take 0.5 s.
            instance.mTransform.DOMove(instance.bettingAreaPos, .5f).SetEase(Ease.InOutSine).OnComplete(() => 
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }
    }

    public static void GoToGameArea(System.Action onComplete)
    {
        if (instance != null)
        {
            SnakeWheelGameController.BettingAreaRect.DOAnchorPosY(-380f, .5f).SetEase(Ease.InOutSine);
            instance.mTransform.DOMove(instance.gameAreaPos, .5f).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }
    }

    void OnDestroy()
    {
        instance = null;
    }
}
