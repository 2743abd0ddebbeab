/*
 * Holds one piece of a hot dog. Chew awards the per-chew score and then does one of three things:
 * it uses up a hard piece's extra chew, splits the piece into its hidden children, or marks the
 * piece for removal. The children and removals are queued on the owning HotDog, whose Chew applies
 * them. Update caps upward and rightward speed and deletes stray pieces that fell off screen. Spit
 * throws the piece away with a random impulse.
 */
using System.Collections.Generic;
using UnityEngine;

public class HotDogPart : MonoBehaviour {

    public HotDog mHotDog;
    public bool hardToChew;
    Rigidbody2D mRigidbody;
    public bool inJaw = true;
    Vector2 currentVelocity;

    // Use this for initialization
    void Start () {
        mRigidbody = GetComponent<Rigidbody2D>();	
	}
	
	// Update is called once per frame
	void Update () {
        // Only positive components are capped: a velocity of (30, -50) becomes (25, -50).
        if (mRigidbody.velocity.x > HotDogValues.velocityLimit || mRigidbody.velocity.y > HotDogValues.velocityLimit)
        {
            currentVelocity = mRigidbody.velocity;
            currentVelocity.x = Mathf.Min(currentVelocity.x, HotDogValues.velocityLimit);
            currentVelocity.y = Mathf.Min(currentVelocity.y, HotDogValues.velocityLimit);
            mRigidbody.velocity = currentVelocity;
        }
        // Pieces still owned by a HotDog are left to it; only orphaned pieces remove themselves
        // here.
        if (mHotDog == null)
        {
            if (transform.position.y < HotDogValues.bottomBoundary)
            {
                Destroy(this.gameObject);
            }
        }
    }
    public void Chew()
    {
        ScoreCounter.UpdateCounter(HotDogValues.scorePerChew, false, false);
        ScoreCounter.ShowScoreNotificationAtPosition(HotDogValues.chewScoreNotificationPos, ScoreTextSize.Medium);
        // A hard piece needs one extra chew: the first chew only clears the flag and leaves the
        // piece whole.
        if (hardToChew)
        {
            mHotDog.eater.particleAnimationEvents.PlayParticleSystem("ChewingParticles");
            hardToChew = false;
            return;
        }
        if (transform.childCount > 0)
        {
            mHotDog.eater.particleAnimationEvents.PlayParticleSystem("ChewingParticles");
            // Children are copied out first because reparenting them changes the set the transform
            // iteration walks.
            List<GameObject> childrenParts = new List<GameObject>();
            foreach (Transform child in transform)
            {
                childrenParts.Add(child.gameObject);
            }
            foreach(GameObject child in childrenParts)
            {
                child.gameObject.SetActive(true);
                child.transform.SetParent(mHotDog.transform);
            }
            mHotDog.mNewParts.AddRange(childrenParts);
            mHotDog.mRemoveParts.Add(this.gameObject);
        }
        else
        {
            mHotDog.mRemoveParts.Add(this.gameObject);
        }
    }
    public void Spit()
    {
        transform.SetParent(null);
        gameObject.layer = 1;
        Vector3 pos = transform.position;
        pos.z = 3f;
        transform.position = pos;
        // The impulse is random: x lies in [-40, 40] and y in [10, 20], so the piece is always
        // thrown upward.
        mRigidbody.AddForce(new Vector2(
            Random.Range(HotDogValues.rangeXMin, HotDogValues.rangeXMax),
            Random.Range(HotDogValues.rangeYMin, HotDogValues.rangeYMax)),
            ForceMode2D.Impulse);
    }
}
