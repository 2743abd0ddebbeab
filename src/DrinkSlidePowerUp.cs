/*
 * Runs a power-up pickup that pops in by scaling to 1, then falls under gravity and stops on the
 * table. It ends either when a glass hits it, which fires its effect on DrinkSlideGameController
 * and spawns particles, or when pickupTime runs out and it shrinks away. Both endings call
 * SetPowerUpOnTrack(false) so the spawner can schedule the next one.
 */
using DG.Tweening;
using UnityEngine;

public class DrinkSlidePowerUp : MonoBehaviour
{
    public enum PowerUpType
    {
        Friction,
        SlowDown,
        Stop
    }

    public float pickupTime;
    public PowerUpType powerUpType;
    public float powerUpTime;
    public ParticleSystem powerUpParticles;

    private float pickupTimer;
    private BoxCollider coll;
    private Rigidbody rb;
    private bool killTrigger = true;

    private void Start()
    {
        // The expiry counts from Start, so the 0.2 s scale-in is part of pickupTime.
        pickupTimer = Time.time + pickupTime;
        coll = GetComponent<BoxCollider>();
        rb = GetComponent<Rigidbody>();

        Sequence startSequ = DOTween.Sequence();
        startSequ.Join(transform.DOScale(1f, .2f).SetEase(Ease.OutBack)).OnComplete(()=>{
            rb.useGravity = true;
        });
    }
    private void Update()
    {
        if (Time.time > pickupTimer && killTrigger)
        {
            // Cleared at once so expiry runs a single time while the 0.2 s shrink tween plays, and
            // the collider is disabled so a glass can no longer pick it up meanwhile.
            killTrigger = false;
            coll.enabled = false;
            DrinkSlidePowerUps.instance.SetPowerUpOnTrack(false);

            Sequence destroySequ = DOTween.Sequence();
            destroySequ.Join(transform.DOScale(0f, .2f)).OnComplete(()=>{
                Destroy(gameObject);
            });
            destroySequ.Play();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag.Equals("DrinkSlideGlass"))
        {
            if (powerUpType.Equals(PowerUpType.Stop))
            {
                DrinkSlideGameController.instance.PauseCrabs(powerUpTime);
            }
            else if (powerUpType.Equals(PowerUpType.SlowDown))
            {
                DrinkSlideGameController.instance.SlowdownCrabs(powerUpTime);
            }
            else if (powerUpType.Equals(PowerUpType.Friction))
            {
                DrinkSlideGameController.instance.Friction(powerUpTime);
            }

            DrinkSlidePowerUps.instance.SetPowerUpOnTrack(false);

            ParticleSystem particles = Instantiate(powerUpParticles, transform.position, Quaternion.identity);
            // Particles collide with a plane taken from the glass transform and trigger on the
            // controller's two side-wall colliders; they are removed after 2 s.
            particles.collision.SetPlane(0, other.transform);
            particles.trigger.SetCollider(0, DrinkSlideGameController.instance.particleSideWallColliders[0]);
            particles.trigger.SetCollider(1, DrinkSlideGameController.instance.particleSideWallColliders[1]);
            particles.transform.localScale = Vector3.one;
            particles.gameObject.SetActive(true);
            Destroy(particles.gameObject, 2);

            Destroy(gameObject);
        }
        else if (other.name.Equals("Table"))
        {
            // On reaching the table, gravity and all motion are cleared and y is set to 0 so it
            // stays where it landed.
            rb.useGravity = false;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            transform.position = new Vector3(transform.position.x, 0f, transform.position.z);

            DrinkSlideAudioManager.instance.PlayPowerUpThump();
        }
    }
}
