/*
 * A moving landing platform that scores a frog which stays on it. A row creates or reuses a
 * platform and calls MoveBetween, which starts it at the row and slides it linearly to the end
 * point. On the way it bobs, and some types also spin, and at the end it is handed back to the
 * shared pool. The trigger callbacks record the first frog collider that enters and score that
 * frog once after it has stayed more than 0.5 s. Activate clears that state, and Deactivate stops
 * the tweens, destroys any recorded frog and hides the object.
 */
using UnityEngine;
using DG.Tweening;

public class FrogLandingPlatform : MonoBehaviour, IPoolable
{
    public LandingPlatformType platformType;
    private Transform mTransform;
    private GameObject mGameObject;
    private ParticleSystem landingParticles;
    private FrogProjectile landedFrog;
    private float timeOfLanding;
    private bool hasScoredFrog;

    private Tween moveForwardTween;
    private Tween yoyoTween;
    private Tween spinTween;

    public static FrogLandingPlatform Create(LandingPlatformType type)
    {
        // Loads the prefab named after the enum value from the FrogBog resources folder, so each
        // type needs a prefab with exactly that name.
        GameObject go = Instantiate(Resources.Load("FrogBog/" + 
            type.ToString())) as GameObject;
        FrogLandingPlatform platform = go.GetComponent<FrogLandingPlatform>();
        platform.Init();
        return platform;
    }

    private void Init()
    {
        mTransform = transform;
        mGameObject = gameObject;
        landingParticles = GetComponentInChildren<ParticleSystem>();
    }

    public void MoveBetween(Transform startFromParent, Vector3 endPosition, float duration)
    {
        mTransform.SetParent(startFromParent);
        mTransform.localPosition = Vector3.zero;
        mTransform.localScale = Vector3.one;
        // Blendable tweens add their offsets together, so the forward move, the bob and the spin
        // combine on one transform. The move offset is taken from the world position after
        // re-parenting.
        moveForwardTween = mTransform.DOBlendableMoveBy(endPosition - mTransform.position, duration)
            .SetEase(Ease.Linear);
        // Bobs 0.35 down and back every 1.5 s and loops until Deactivate kills it.
        yoyoTween = mTransform.DOBlendableMoveBy(Vector3.up * -0.35f, 0.75f)
            .SetLoops(-1, LoopType.Yoyo)
            .SetEase(Ease.InOutSine);
        if (platformType == LandingPlatformType.BathRing || platformType == LandingPlatformType.MartiniGlass)
        {
            // Adds 180° every 2 s; the incremental loops keep the spin going without snapping
            // back.
            spinTween = mTransform.DOBlendableRotateBy(Vector3.up * 180f, 2f)
                .SetLoops(-1, LoopType.Incremental)
                .SetEase(Ease.Linear);
        }

        // Hands the platform back to the pool 0.2 s after its move has finished.
        this.WaitAndThen(duration + 0.2f, 
        () => 
        {
            FrogLandingPlatformRow.GetObjectPool(platformType).AddObjectToPool(this);
        });
    }

    public void OnTriggerEnter(Collider enteringCollider)
    {
        // Only the first frog is recorded; later colliders are ignored until Activate clears
        // landedFrog.
        if (landedFrog == null)
        {
            landedFrog = FrogColliderManager.GetFrog(enteringCollider);
            if (landedFrog != null)
            {
                timeOfLanding = Time.time;
                PlayImpactSound();

                if (landingParticles != null)
                {
                    landingParticles.Play();
                }
            }
        }
    }

    private void PlayImpactSound()
    {
        if ( (platformType == LandingPlatformType.MartiniGlass) || (platformType == LandingPlatformType.TeaCup) )
        {
            AudioCollection.PlayRandomSoundFromCollection( "SmallSplashes", 1f);
        }
        else 
        {
            AudioCollection.PlayRandomSoundFromCollection( "WetImpacts", 1f);
        }
    }

    public void OnTriggerStay(Collider stayingCollider)
    {
        // Scores only once, only while the game runs, and only after the same frog has stayed in
        // the trigger for more than 0.5 s since it entered.
        if (MiniGameController.Current.GameIsRunning() &&
            landedFrog != null &&
            !hasScoredFrog &&
            Time.time - timeOfLanding > 0.5f && 
            FrogColliderManager.GetFrog(stayingCollider) == landedFrog)
        {
            hasScoredFrog = true;
            landedFrog.LandOnPlatform(mTransform);
            // The base score comes from the row the platform is parented to. The per-type bonus
            // below is added on top, and a plain leaf gets none.
            ScoreCounter.UpdateCounter(GetComponentInParent<FrogLandingPlatformRow>().score);
            ScoreCounter.ShowScoreNotificationAtPosition(mTransform.position, ScoreTextSize.Medium);
            AudioManager.Instance.PlaySFX("Sfx/ScorePoint");

            // Add bonus points
            if (platformType == LandingPlatformType.MartiniGlass)
            {
                ScoreCounter.UpdateCounter(200, true);
                ScoreCounter.ShowBonusNotification("Frog Grog!");
            }
            else if (platformType == LandingPlatformType.TeaCup)
            {
                ScoreCounter.UpdateCounter(150, true);
                ScoreCounter.ShowBonusNotification("Sugar Lump!");
            }
            else if (platformType == LandingPlatformType.WaterLilyFlower)
            {
                ScoreCounter.UpdateCounter(50, true);
                ScoreCounter.ShowBonusNotification("Lotus Position!");
            }
            else if (platformType == LandingPlatformType.BathRing)
            {
                ScoreCounter.UpdateCounter(100, true);
                ScoreCounter.ShowBonusNotification("Safe Swimming!");
            }
        }
    }

    public void Activate()
    {
        mGameObject.SetActive(true);
        landedFrog = null;
        hasScoredFrog = false;
    }

    public void Deactivate()
    {
        mTransform.parent = null;
        // Each looping tween is killed so it stops moving the pooled platform.
        if (moveForwardTween != null && moveForwardTween.IsPlaying())
        {
            moveForwardTween.Kill();
        }
        if (yoyoTween != null && yoyoTween.IsPlaying())
        {
            yoyoTween.Kill();
        }
        if (spinTween != null && spinTween.IsPlaying())
        {
            spinTween.Kill();
        }

        // A frog recorded on the platform is destroyed when the platform leaves play.
        if (landedFrog != null)
        {
            Destroy(landedFrog.gameObject);
            landedFrog = null;
        }
        // Rotation is reset because the spin tween leaves the platform turned.
        mTransform.rotation = Quaternion.identity;
        mGameObject.SetActive(false);
    }
}
