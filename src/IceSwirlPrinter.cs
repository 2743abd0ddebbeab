/*
 * Moves the nozzle sideways with DOTween on a visual transform and copies that position to a
 * physics transform on every physics step. StartPrinting slides to −2 after a short delay, then
 * loops a linear sweep between +2 and −2. ReturnAndReset stops both tweens and eases back to the
 * centre.
 */
using DG.Tweening;
using UnityEngine;

public class IceSwirlPrinter : MonoBehaviour
{
    public static IceSwirlPrinter instance;
    public Transform visualsTransform;
    public Transform physicsTransfrom;
    public Transform swirlNodeSpawnPoint;

    private Tweener startTween;
    private Sequence moveLoopSequence;
    private float xOffset = 2f;
    private float duration = 10f;

    private IceSwirlPrinter()
    {

    }

    private void Awake()
    {
        if (instance != null)
            Destroy(this);
        else
            instance = this;

        visualsTransform.localPosition = physicsTransfrom.localPosition;
        moveLoopSequence = DOTween.Sequence();
        moveLoopSequence.Append(visualsTransform.DOLocalMoveX(xOffset, duration).SetEase(Ease.Linear));
        moveLoopSequence.Append(visualsTransform.DOLocalMoveX(-xOffset, duration).SetEase(Ease.Linear));
        moveLoopSequence.SetLoops(-1);
        moveLoopSequence.Pause();
    }
	
    public void Start () {
       
	}

    private void EnterMoveLoop()
    {
        moveLoopSequence.Rewind(true);
        moveLoopSequence.Play();
    }

    public void StartPrinting()
    {
        startTween = visualsTransform.DOLocalMoveX(-xOffset, 5f).SetEase(Ease.Linear).SetDelay(0.3f).OnComplete(EnterMoveLoop);//Use Delay to sync with animations
    }

    public void ReturnAndReset()
    {
        // Kills without completing, so the OnComplete that would start the loop does not fire.
        startTween.Kill(false);
        moveLoopSequence.Pause();
        visualsTransform.DOLocalMoveX(0f, 1f).SetEase(Ease.Linear);
    }

    public void FixedUpdate()
    {
        // The physics side follows the tweened visuals, so node spawning and collisions line up
        // with what is drawn.
        physicsTransfrom.localPosition = visualsTransform.localPosition;
    }
}
