using DG.Tweening;
using UnityEngine;

/// <summary>
/// Crosshair for the target-shooting minigame, moved by device tilt within fixed world bounds. It
/// fires by raycasting through its own screen position.
/// </summary>
public class Crosshair : MonoBehaviour
{
    // Screen-space object movement data
    private Bounds movementBounds;

    private Transform mTransform;
    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        mTransform = transform;
        spriteRenderer = GetComponent<SpriteRenderer>();
        movementBounds = GetScreenBounds();
    }

    private void Start()
    {
        mTransform.position = GetTargetPosition();
        spriteRenderer = GetComponent<SpriteRenderer>();
        TimeBar.timeoutEvent += HandleTimeOutEvent;
    }

    public void HandleTimeOutEvent()
    {
        // Shrinks out over 0.5s, then hides the sprite so it stays invisible even if the scale is
        // changed again.
        mTransform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            spriteRenderer.enabled = false;
        });
    }

    private Bounds GetScreenBounds()
    {
        // Don't place the object in the dead center of the screen, that's annoying for the player
        // But because the gyro input is USUALLY not centered on that axis, be a bit more vertically centered

        // Get the camera's Z position, wired to whatever layer you're placing objects in to make sure
        // objects are placed correctly/used for screenToWorldPoint
        Vector3 cameraPos = Camera.main.transform.position;

        // Viewport 0-1 X has an extra offset to make sure that objects avoid the far side of the screen
        Vector3 min = Camera.main.ViewportToWorldPoint(new Vector3(-0.1f, 0, cameraPos.z));

        // Viewport 0.4 Y centered it a little high because when holding the phone, you'll usually be holding it down a little bit, so you might now rotate around relaxed,
        // and you'll never move your wrist up since it'd be uncomfortable
        Vector3 max = Camera.main.ViewportToWorldPoint(new Vector3(1.1f, 0.8f, cameraPos.z));

        // Recalculate value for X axis since it has an
        // extra offset factor but I'd like the max to stay
        Vector3 size = min - max;

        // Centred on the world origin, not on the camera.
        return new Bounds(Vector3.zero, size);
    }

    // Update the transform position to translate to where on the screen the device
    // is being tilted away from.
    void Update()
    {
        if (MiniGameController.Current.GameIsRunning())
        {
            if (Input.GetMouseButtonDown(0))
            {
                Fire();
            }
            UpdatePosition();
        }
    }

    void UpdatePosition()
    {
        Vector3 nextPos = GetTargetPosition();
        float dis = (nextPos - mTransform.position).sqrMagnitude;
        // Speed grows with the squared distance, so the crosshair jumps quickly when far off and
        // eases in when near.
        mTransform.position = Vector3.MoveTowards(mTransform.position, nextPos, dis * Time.deltaTime);
    }

    void UpdatePositionWithMouse()
    {
        var mousePos = Input.mousePosition;
        mousePos.z = Mathf.Abs(Camera.main.transform.position.z);
        mTransform.position = Camera.main.ScreenToWorldPoint(mousePos);
    }

    Vector3 GetAdjustedAcceleration()
    {
        // These are used to adjust how much a small acceleration is dead-zone filtered out and how "twitchy" gyro input becomes at shallow angles with holding the device
        float minY = -0.3f;
        float maxY = -0.8f;
        float maxX = 0.2f;
        float minX = -0.2f;
        var adjustedAccel = Input.acceleration;
        adjustedAccel.z = 0;
        // Clamp takes (value, min, max); -0.8 is the lower bound here despite the names. Y tilt is
        // mapped from [-0.8,-0.3] to [-1,1], e.g. -0.55 gives 0.
        adjustedAccel.y = Mathf.Clamp(adjustedAccel.y, maxY, minY);

        adjustedAccel.y = Mathf.Lerp(1, -1, (minY - adjustedAccel.y) / (minY - maxY));
        adjustedAccel.x = Mathf.Clamp(adjustedAccel.x, minX, maxX);
        // X tilt maps [-0.2,0.2] to [-1,1], so 0.1 gives 0.5. Tilting further is ignored.
        adjustedAccel.x = Mathf.Lerp(1, -1, (maxX - adjustedAccel.x) / (maxX - minX));
        return adjustedAccel;
    }

    Vector3 GetTargetPosition()
    {
        var adjustedAccel = GetAdjustedAcceleration();


        // Interpolate the object based on the values gathered above, adjusted to work with 0-1 world space viewport
        var xP = (1 - adjustedAccel.x) / 2f;
        var yP = (1 - adjustedAccel.y) / 2f;
        // Convert from 0-1 to screenspace position
        Vector3 targetPos = Vector3.zero;
        targetPos.x = Mathf.Lerp(movementBounds.max.x, movementBounds.min.x, xP);
        targetPos.y = Mathf.Lerp(movementBounds.max.y, movementBounds.min.y, yP);

        return targetPos;
    }

    public void Fire()
    {
        if (TargetShootingCannon.Instance.ReadyToFire)
        {
            var screenPos = Camera.main.WorldToScreenPoint(mTransform.position);
            Ray r = Camera.main.ScreenPointToRay(screenPos);
            RaycastHit hit;
            if (Physics.Raycast(r, out hit, 200))
            {
                // Aims half a unit above the hit point. The ray only reaches 200 units.
                TargetShootingCannon.Instance.FireAt(hit.point + Vector3.up * .5f);
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(movementBounds.center, movementBounds.size);
    }

    private void OnDestroy()
    {
        TimeBar.timeoutEvent -= HandleTimeOutEvent;
    }
}
