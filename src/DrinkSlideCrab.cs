/*
 * Moves a crab between preset points on a timer with DOTween and carries out the freeze, slow-down
 * and friction effects that the game controller applies to all crabs. Start records the points and
 * the timing values to restore. Update calls Move once per moveInterval while the game runs and
 * the crab is not frozen. Pause stops the animator and the current tween, then chained WaitAndThen
 * callbacks shake the crab, burst the ice and resume movement. SlowDown and Friction swap in
 * slower timing and a different ease for a set time, and then InitialMode puts the recorded values
 * back.
 */
using UnityEngine;
using DG.Tweening;

public class DrinkSlideCrab : MonoBehaviour
{
    public Transform Right;
    public Transform Left;
    public Transform RightFar;
    public Transform LeftFar;
    public Ease easeType;
    public bool useFivePos;
    public Transform freezeLayer;
    public ParticleSystem freezeExplosion;
    public Animator anim;
    public bool playSounds = false;

    private Vector3 mPosition;
    private float timeToMove;
    private Vector3[] positions;
    private float moveInterval;
    private float moveTime;
    private float initialMoveInterval;
    private float initialMoveTime;
    private Ease initialEaseType;
    private int positionsLength;
    private Tweener moveTween;
    private bool tweenPaused;

    // Use this for initialization
    void Start()
    {
        mPosition = transform.position;

        // These copies are taken in Start, after the controller's Awake has set the interval and
        // time, so InitialMode restores the difficulty values; SetMoveInterval keeps the interval's
        // copy current.
        initialMoveInterval = moveInterval;
        initialMoveTime = moveTime;
        initialEaseType = easeType;

        timeToMove = Time.time;

        positions = new Vector3[5];

        // Slot 0 is the crab's own start position. The three-position mode therefore covers start,
        // far right and far left, and the five-position mode adds the near right and near left
        // points.
        positions[0] = mPosition;
        positions[1] = RightFar.position;
        positions[2] = LeftFar.position;
        positions[3] = Right.position;
        positions[4] = Left.position;
                
        // The burst's particles collide with a plane at the crab's transform and trigger on the
        // controller's two side-wall colliders; the copies made in IceExplosion carry these
        // settings.
        freezeExplosion.collision.SetPlane(0, transform);
        freezeExplosion.trigger.SetCollider(0, DrinkSlideGameController.instance.particleSideWallColliders[0].GetComponent<BoxCollider>());
        freezeExplosion.trigger.SetCollider(1, DrinkSlideGameController.instance.particleSideWallColliders[1].GetComponent<BoxCollider>());
    }

    // Update is called once per frame
    void Update()
    {
        if (MiniGameController.Current.GameIsRunning() && Time.time >= timeToMove)
        {
            // While the crab is frozen, timeToMove is not advanced, so the first Update after
            // PlayTween moves the crab at once.
            if (!tweenPaused)
            {
                Move();
                timeToMove = Time.time + moveInterval;
            }
        }
    }

    private void Move()
    {
        Vector3 nextPos = Vector3.zero;

        if (useFivePos)
        {
            positionsLength = 5;
        }
        else
        {
            positionsLength = 3;
        }

        // This rerolls until the target differs from where the crab stands. Unity's Vector3
        // equality is approximate, so a crab resting on a point never picks that point again.
        do
        {
            nextPos = positions[Random.Range(0, positionsLength)];
        }
        while (nextPos == transform.position);

        moveTween = transform.DOMove(nextPos, moveTime).SetEase(easeType);

        if (playSounds)
        {
            DrinkSlideAudioManager.instance.PlayCrabsHey();
        }

    }

    public void Pause(float time)
    {
        anim.Play("CrabIdleBaked", 0, 0f);
        anim.speed = 0;
        freezeLayer.gameObject.SetActive(true);        
        moveTween.Pause();
        tweenPaused = true;

        // The freeze lasts time plus 0.2 s: with time 5, the shake starts at 4 s, the ice bursts
        // at 5 s and movement resumes at 5.2 s.
        this.WaitAndThen(time - 1f, () =>
        {
            Shake(1f);
        });
    }

    void Shake(float time)
    {
        if (playSounds)
        {
            DrinkSlideAudioManager.instance.PlayIceCracking();
        }

        transform.DOShakeRotation(time, new Vector3(0, 0, 3), 50, 90, false);

        this.WaitAndThen(time, () =>
        {
            IceExplosion();
        });
    }

    void IceExplosion()
    {
        // A second, overlapping Pause chain finds the layer already off, skips the burst and its
        // sound, and still resumes the tween.
        if (freezeLayer.gameObject.activeInHierarchy)
        {
            ParticleSystem explosion;
            explosion = Instantiate(freezeExplosion, transform.position, Quaternion.identity);
            explosion.transform.localScale = Vector3.one;
            explosion.gameObject.SetActive(true);
            // The explosion's GameObject is destroyed after 2 seconds.
            Destroy(explosion.gameObject, 2f);

            freezeLayer.gameObject.SetActive(false);

            if (playSounds)
            {
                DrinkSlideAudioManager.instance.PlayIceExplosion();
            }
        }

        this.WaitAndThen(0.2f, () =>
        {
            PlayTween();
        });        
    }

    void PlayTween()
    {
        anim.speed = 1f;
        moveTween.Play();
        tweenPaused = false;
    }
    
    public void SlowDown(float time)
    {
        moveTime = initialMoveTime * 3f;
        // The interval equals the tripled tween time, so each move starts as the last one ends;
        // with initialMoveTime 0.5 the crab takes 1.5 s per move.
        moveInterval = moveTime;
        easeType = Ease.Linear;

        this.WaitAndThen(time, () =>
        {
            InitialMode();
        });
    }

    public void Friction(float time)
    {
        moveTime = initialMoveTime * 3f;
        moveInterval = moveTime;
        easeType = Ease.InOutSine;

        this.WaitAndThen(time, () =>
        {
            InitialMode();
        });
    }

    void InitialMode()
    {
        moveTime = initialMoveTime;
        moveInterval = initialMoveInterval;
        easeType = initialEaseType;
    }

    public void SetMoveInterval(float t)
    {
        // Updating the initial copy as well lets InitialMode return to the current difficulty
        // rather than to the value recorded in Start.
        moveInterval = initialMoveInterval = t;
    }

    public void SetMoveTime(float t)
    {
        moveTime = t;
    }

    public void PlayCrabHeySound()
    {
        if (playSounds)
        {
            DrinkSlideAudioManager.instance.PlayCrabsHey();
        }
    }
}
