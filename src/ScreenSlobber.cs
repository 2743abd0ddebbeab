/*
 * Static entry points over one scene instance drive three screen effects: a drip particle system,
 * saliva splats drawn from a pool, and a saliva sea that rises toward a target height. Each static
 * call does nothing when no instance exists.
 */
using UnityEngine;

public class ScreenSlobber : MonoBehaviour {
    static ScreenSlobber instance = null;

    public ParticleSystem screenDrip;
    public Transform salivaSea;

    Vector3 salivaSeaOrgPos;
    Vector3 salivaSeaTargetPos;
    [Range(0, 3)]
    public float salivaSeaMovementRange = 2;

    ObjectPool salivaSplatPool;
    Rect salivaSpawnRect;

    bool splatCooldown = true;
    bool seaLevelCooldown = true;

    private void Awake() {
        instance = this;
        salivaSplatPool = new ObjectPool();
        salivaSeaOrgPos = salivaSeaTargetPos = salivaSea.localPosition;
        // Splats spawn across the full viewport width and the lower 80% of its height.
        salivaSpawnRect = new Rect(Vector2.zero, new Vector3(1.0f, 0.8f));
    }

    private void Update() {
        // The sea eases toward its target at 0.1 units per second.
        salivaSea.localPosition = Vector3.MoveTowards(salivaSea.localPosition, salivaSeaTargetPos, .1f * Time.deltaTime);
    }

    public static void DripOnScreen(bool drip) {
        if (instance != null) {
            if (drip) {
                instance.screenDrip.Play();
            }
            else {
                instance.screenDrip.Stop();
            }
        }
    }

    public static void SplatOnScreen() {
        if (instance != null && instance.splatCooldown) {
            Vector3 randPosition = instance.GetRandomSalivaSplatPosition();
            // An empty pool creates a fresh splat; otherwise a pooled one is moved to the new
            // spot.
            if (instance.salivaSplatPool.IsEmpty) {
                SalivaSplat.Create(randPosition);
            }
            else {
                SalivaSplat splat = instance.salivaSplatPool.GetObjectFromPool() as SalivaSplat;
                splat.SetPosition(randPosition);
            }

            instance.splatCooldown = false;
            // Another splat is refused until a random wait of 0.25 to 1 second passes.
            instance.WaitAndThen(Random.Range(.25f, 1f), () => { instance.splatCooldown = true; });
        }
    }

    Vector3 GetRandomSalivaSplatPosition() {
        float rndX = Random.Range(salivaSpawnRect.min.x, salivaSpawnRect.max.x);
        float rndY = Random.Range(salivaSpawnRect.min.y, salivaSpawnRect.max.y);
        Vector3 randomPositionInView = Camera.main.ViewportToWorldPoint(new Vector3(rndX, rndY));

        return randomPositionInView.ZeroZValue();
    }

    public static void ReturnToPool(SalivaSplat splat) {
        if(instance != null) {
            instance.salivaSplatPool.AddObjectToPool(splat);
        }
    }

    public static void RaiseSalivaSeaLevel(float amount) {
        if (instance != null && amount > 0 && instance.seaLevelCooldown) {
            // The ceiling grows with elapsed time: a range of 2 with half the time gone lets the
            // sea rise 1 unit above its start.
            Vector3 realTimeMaxHeight = instance.salivaSeaOrgPos + Vector3.up * instance.salivaSeaMovementRange * TimeBar.GetElapsedTimePercentage();
            // The amount is scaled by frame time, so calling this every frame raises the target by
            // roughly that amount per second.
            Vector3 newTargetPos = instance.salivaSeaTargetPos + Vector3.up * amount * Time.smoothDeltaTime;

            if (newTargetPos.y < realTimeMaxHeight.y) {
                instance.salivaSeaTargetPos = newTargetPos;
            }
            else {
                instance.salivaSeaTargetPos = realTimeMaxHeight;
            }
        }
    }

    public static void FreezeSalivaSeaLevel() {
        if (instance != null) {
            // Targeting the current position stops Update from moving the sea.
            instance.salivaSeaTargetPos = instance.salivaSea.localPosition;
        }
    }

    private void OnDestroy() {
        instance = null;
    }
}
