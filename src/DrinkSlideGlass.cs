using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A glass on the table, tagged DrinkSlideGlass so the power-ups know it. No other script slides,
/// serves or scores a glass, so this is inferred from them: every glass goes into the controller's
/// drinks pool at Start and one at a time is served at the spot where the scene placed it; the
/// player pulls it back and lets go (the slingshot sounds) and it slides up the table. Reaching the
/// walrus it stops and joins drinksToDrink; once drunk the controller returns it to the pool, which
/// scores it. A glass that falls off the table breaks, and one that comes to rest short of the
/// walrus stops; either goes back to the pool unscored. A glass at the walrus makes the crabs
/// harder, a lost one easier.
/// </summary>
public class DrinkSlideGlass : MonoBehaviour, IPoolable, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Transform liquid;
    public Transform strawTarget;
    public float slideForce;
    public int drinkScore = 50;
    public float fallHeight = -1f;

    // The glass waiting at the serving spot; null while none is.
    private static DrinkSlideGlass servedGlass;

    private Rigidbody rb;
    private Vector3 servePosition;
    private Quaternion serveRotation;
    private Vector3 fullLiquidScale;
    private bool isDragging;
    private bool isSliding;
    private bool reachedWalrus;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
        servePosition = transform.position;
        serveRotation = transform.rotation;
        fullLiquidScale = liquid.localScale;
    }

    void Start()
    {
        DrinkSlideGameController.instance.drinks.AddObjectToPool(this);
    }

    void Update()
    {
        // The engine puts a body to sleep once it has come to rest; the slide's force woke it.
        bool fell = transform.position.y < fallHeight;
        if (isSliding && (fell || rb.IsSleeping()))
        {
            if (fell)
            {
                DrinkSlideAudioManager.instance.PlayGlassBreak();
            }
            DrinkSlideGameController.instance.drinks.AddObjectToPool(this);
            DrinkSlideGameController.instance.DecreaseDifficulty();
        }
    }

    public Transform GetLiquid()
    {
        return liquid;
    }

    public Vector3 GetStrawTarget()
    {
        return strawTarget.position;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (servedGlass == this && DrinkSlideGameController.instance.isGameStarted)
        {
            isDragging = true;
            DrinkSlideAudioManager.instance.PlaySlingshotStretch();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Nothing to follow: the pull is read on release. The EventSystem sends the begin and end
        // of a drag only to an object that handles the drag itself.
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!isDragging)
        {
            return;
        }
        isDragging = false;

        // Pulled back towards the player (down the screen), the glass is shot up the table (+Z),
        // the screen's X along the table's X; a pull the other way leaves it served.
        Vector2 pull = eventData.pressPosition - eventData.position;
        if (pull.y <= 0f || !DrinkSlideGameController.instance.isGameStarted)
        {
            return;
        }

        isSliding = true;
        rb.AddForce(new Vector3(pull.x, 0f, pull.y) * slideForce, ForceMode.Impulse);
        DrinkSlideAudioManager.instance.PlaySlingShotFire();

        servedGlass = null;
        ServeNext();
    }

    void OnTriggerEnter(Collider other)
    {
        if (isSliding && !reachedWalrus && other.GetComponentInParent<DrinkSlideWalrus>() != null)
        {
            reachedWalrus = true;
            isSliding = false;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            DrinkSlideAudioManager.instance.PlayGlassGoal();
            DrinkSlideWalrus.instance.drinksToDrink.Add(this);
            DrinkSlideGameController.instance.IncreaseDifficulty();
        }
    }

    /// <summary>
    /// Serves the glass on top of the pool at its spot, if none is served yet.
    /// </summary>
    static void ServeNext()
    {
        if (servedGlass == null)
        {
            servedGlass = (DrinkSlideGlass)DrinkSlideGameController.instance.drinks.GetObjectFromPool();
        }
    }

    public void Activate()
    {
        transform.position = servePosition;
        transform.rotation = serveRotation;
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        liquid.localScale = fullLiquidScale;
        isDragging = false;
        isSliding = false;
        reachedWalrus = false;
        gameObject.SetActive(true);
        DrinkSlideAudioManager.instance.PlayGlassEnter();
    }

    public void Deactivate()
    {
        if (reachedWalrus)
        {
            ScoreCounter.UpdateCounter(drinkScore);
            ScoreCounter.ShowScoreNotificationAtPosition(transform.position);
        }
        reachedWalrus = false;
        isSliding = false;
        gameObject.SetActive(false);

        // The pool takes the glass back after this call; with no glass waiting (the pool was empty
        // when the last one was slid) one is served from it on the next frame.
        if (servedGlass == null)
        {
            DrinkSlideGameController.instance.WaitAndThen(0f, ServeNext);
        }
    }
}
