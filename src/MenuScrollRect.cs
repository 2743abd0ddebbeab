/*
 * Horizontal carousel built on ScrollRect: children of content sit contentSpacing apart, and a
 * drag ends by snapping content so one child is centered. On release, the swipe's length, duration
 * and final speed choose between snapping to the nearest item, to the next item in the swipe
 * direction, or a decelerating momentum scroll. Each snap coroutine finishes in EndScroll, which
 * fires the static scrollEndedEvent. Items shrink with distance from the screen center whenever
 * content moves, and a starting item index is kept in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MenuScrollRect : ScrollRect
{
    public delegate void OnScrollBegan();
    public delegate void OnScrollEnded( float endPosition );

    private const string centerdItemPPKey = "MenuScrollRect_CenteredItem_PPKey";

    /// <summary>
    /// When true, every fast swipe stops at the next item instead of gliding with momentum.
    /// </summary>
    public bool scrollOneAtATime;

    // Content:
    // Min X: Leftmost position. Constants from [itemCount - 1].
    // Max X: Rightmost position. Constants from [0].

    private float originalScale;
    public float contentSpacing = 500f;
    /// <summary>
    /// Scale an item reaches at contentSpacing or more from the center.
    /// </summary>
    public float minimumScale = 0.75f;

    private RectTransform[] menuItems;
    private RectTransform menuCanvasRect;

    /// <summary>
    /// Content x that centers item 0; item i is centered at this minus i times contentSpacing, e.g.
    /// 0, -500, -1000 for spacing 500.
    /// </summary>
    private float menuStartMaxX;
    /// <summary>
    /// Content x that centers the last item, e.g. -2000 for five items at spacing 500 starting from
    /// 0.
    /// </summary>
    private float menuEndMinX;

    private float halfScreenX;

    private float itemScaleChange;

    /// <summary>
    /// Release speed in canvas units per second, signed by drag direction.
    /// </summary>
    private float scrollSpeed;

    private float minimumScrollSpeed;

    private float snapBackSpeed;

    private float shortSwipeLength;
    private float shortSwipeTime;

    private float dragStartX;
    private float dragStartTime;
    /// <summary>
    /// Kept so a zero delta on the final drag event can fall back to the previous frame's movement.
    /// </summary>
    private float lastDragDeltaX;

    /// <summary>
    /// Set by a new drag to cancel any running snap coroutine; the coroutines clear it when they
    /// start and skip EndScroll once it is set.
    /// </summary>
    private bool stopAfterScroll;

    public static OnScrollBegan scrollBeganEvent;
    public static OnScrollEnded scrollEndedEvent;

    protected override void Start()
    {
        base.Start();
        if( Application.isPlaying )
        {
            // Hack to workaround the click consumption issue/bug (caused by a patch for 5.3.1):
            EventSystem.current.pixelDragThreshold = 25;

            // Built-in inertia is off because release motion is driven by the coroutines below.
            inertia = false;
            vertical = false;
            horizontal = true;

            minimumScrollSpeed = 2000f;
            snapBackSpeed = 300f;
            // With the default spacing of 500 this is 75, so the thresholds in OnEndDrag are 37.5
            // and 75 units.
            shortSwipeLength = Mathf.Min( 75f, contentSpacing / 4f );
            shortSwipeTime = 0.2f;

            menuCanvasRect = transform.parent.GetComponent<RectTransform>();
            // Half the canvas width in world units, which ScaleContent uses as the x of the screen
            // center.
            halfScreenX = menuCanvasRect.sizeDelta.x * menuCanvasRect.localScale.x / 2f;

            menuItems = GetMenuItems();

            originalScale = ( menuItems.Length > 0 ) ? menuItems[0].localScale.x : 1f;
            // Negative when items shrink, e.g. 0.75 - 1 = -0.25.
            itemScaleChange = minimumScale - originalScale;

            // Assumes content currently centers item 0, as LayoutMenu leaves it.
            menuStartMaxX = content.localPosition.x;
            menuEndMinX = menuStartMaxX - ( ( menuItems.Length - 1 ) * contentSpacing );

            CenterOnItem( PlayerPrefs.GetInt( centerdItemPPKey, 0 ) );
            ScaleContent();
        }
    }

    public void LayoutMenu()
    {
        RectTransform[] items = GetMenuItems();
        if( items.Length > 0 )
        {
            float contentWidth = ( items.Length - 1 ) * contentSpacing + 1024f; // +1024 to have equal space at both ends of content
            float halfContentWidth = contentWidth * 0.5f; // contentWidth / 2

            content.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, contentWidth );

            for( int i = 0; i < items.Length; i++ )
            {
                // Example: three items at spacing 500 give width 2024 and half 1012, so items sit
                // at -500, 0 and 500 and content moves to 500, which brings item 0 to x 0 in the
                // parent.
                items[i].localPosition = new Vector3( -halfContentWidth + 512f + i * contentSpacing, 0f, 0f );
            }

            content.localPosition = new Vector3( halfContentWidth - 512f, 0f, 0f ); // start from left edge -512f
        }
    }

    /// <summary>
    /// Static so the item can be chosen before this menu's Start runs; the index also persists
    /// between sessions through PlayerPrefs.
    /// </summary>
    public static void CenterThisItemOnStart( int itemIndex )
    {
        PlayerPrefs.SetInt( centerdItemPPKey, itemIndex );
    }

    public void CenterOnItem( int itemIndex )
    {
        // Out-of-range indices leave content where it is.
        if( itemIndex >= 0 && itemIndex < menuItems.Length )
        {
            float endPosition = menuStartMaxX - ( itemIndex * contentSpacing );
            content.localPosition = Vector3.right * endPosition;
        }
    }

    /// <summary>
    /// One entry per direct child of content, in child order; an empty array when no content is
    /// set.
    /// </summary>
    private RectTransform[] GetMenuItems()
    {
        if( content != null )
        {
            RectTransform[] items = new RectTransform[content.childCount];
            for( int i = 0; i < content.childCount; i++ )
            {
                items[i] = content.GetChild( i ).GetComponent<RectTransform>();
            }
            return items;
        }
        return new RectTransform[0];
    }

    public override void OnBeginDrag( PointerEventData eventData )
    {
        base.OnBeginDrag( eventData );

        stopAfterScroll = true;
        dragStartX = content.localPosition.x;
        dragStartTime = Time.time;
        lastDragDeltaX = eventData.delta.x;

        if( scrollBeganEvent != null )
        {
            scrollBeganEvent();
        }
    }

    public override void OnDrag( PointerEventData eventData )
    {
        base.OnDrag( eventData );
        lastDragDeltaX = eventData.delta.x;
        ScaleContent();
    }

    public override void OnEndDrag( PointerEventData eventData )
    {
        base.OnEndDrag( eventData );
        // Clears ScrollRect's own velocity so only the coroutines move content.
        StopMovement();

        // Determine scrollspeed and direction:
        scrollSpeed = eventData.delta.x / menuCanvasRect.localScale.x;

        if( Mathf.Approximately( scrollSpeed, 0f ) )
        {
            scrollSpeed = lastDragDeltaX / menuCanvasRect.localScale.x;
        }

        // Converts the last frame's movement into units per second, e.g. 20 units over 0.016 s
        // gives 1250.
        scrollSpeed /= Time.smoothDeltaTime;

        // Positive when content moved right, toward item 0.
        float swipe = content.localPosition.x - dragStartX;
        float swipeTime = Time.time - dragStartTime;

        // Scroll/center accordingly:
        if( Mathf.Abs( swipe ) <= shortSwipeLength / 2f && swipeTime > shortSwipeTime )
        {
            // "short" swipe and took time - center on closest item only (simplest swipe-back):
            StartCoroutine( CenterNearestIcon() );
        }
        else if( scrollOneAtATime || Mathf.Abs( scrollSpeed ) < contentSpacing || Mathf.Abs( swipe ) <= shortSwipeLength )
        {
            // "short" swipe or low end speed after swipe - center icons after swipe direction:
            StartCoroutine( CenterNearestIconInDirection( swipe ) );
        }
        else
        {
            // "long" swipe with high end speed:
            StartCoroutine( AfterScroll() );
        }
    }

    private IEnumerator CenterNearestIcon()
    {
        // Clears the cancel flag that OnBeginDrag set so this snap can run.
        stopAfterScroll = false;
        float currentPos = content.localPosition.x;

        // Find endPosition:
        float endPosition = GetClosestCenteredPosition( currentPos );

        float dist = Mathf.Abs( currentPos - endPosition );
        // Stops within 2 units and lets EndScroll place content exactly; snapBackSpeed is 300
        // units per second.
        while( dist > 2f && !stopAfterScroll )
        {
            // Scroll:
            currentPos = Mathf.MoveTowards( content.localPosition.x, endPosition, snapBackSpeed * Time.deltaTime );
            content.localPosition = Vector3.right * currentPos;
            ScaleContent();

            dist = Mathf.Abs( currentPos - endPosition );

            yield return null;
        }

        if( !stopAfterScroll )
        {
            EndScroll( endPosition );
        }
    }

    private IEnumerator CenterNearestIconInDirection( float swipe )
    {
        stopAfterScroll = false;
        float currentPos = content.localPosition.x;

        // Find endPosition:
        // - which direction are we going? Set range to [initial position : close/first centered position in direction]
        // - get closest centered position within this range
        float intervalStart = ( swipe > 0f ) ? menuStartMaxX : currentPos;
        // For a positive swipe the range runs from the first item's position down to the current
        // x, otherwise from the current x down to the last item, so only positions on the swipe's
        // side qualify.
        intervalStart = Mathf.Clamp( intervalStart, menuEndMinX, menuStartMaxX );

        float intervalEnd = ( swipe > 0f ) ? currentPos : menuEndMinX;
        intervalEnd = Mathf.Clamp( intervalEnd, menuEndMinX, menuStartMaxX );

        // E.g. spacing 500 at x -700: a rightward swipe picks -500, a leftward one -1000.
        float endPosition = GetClosestCenteredPositionInInterval( intervalStart, intervalEnd, currentPos );

        float dist = Mathf.Abs( currentPos - endPosition );
        while( dist > 2f && !stopAfterScroll )
        {
            // Scroll:
            currentPos = Mathf.MoveTowards( content.localPosition.x, endPosition, 1500f * Time.deltaTime );
            content.localPosition = Vector3.right * currentPos;
            ScaleContent();

            dist = Mathf.Abs( currentPos - endPosition );

            yield return null;
        }

        if( !stopAfterScroll )
        {
            EndScroll( endPosition );
        }
    }

    private IEnumerator AfterScroll()
    {
        stopAfterScroll = false;

        // Determine velocity and direction:
        // WMA et al. (stopping distance = (velocity/2) * (velocity/acceleration))
        // - velocity = scrollSpeed
        // - acceleration = velocity * decelerationRate
        float v = Mathf.Abs( scrollSpeed );
        bool useMinimumV = v < minimumScrollSpeed;
        v = useMinimumV ? minimumScrollSpeed : v;

        float direction = ( scrollSpeed < 0f ) ? -1f : 1f;
        float a = v * decelerationRate;
        // A slow release travels half a spacing, which the centering below rounds to a centered
        // position; otherwise the distance is v/2 times v/a, which with a = v * decelerationRate
        // equals v / (2 * decelerationRate), e.g. 2700 / 0.27 = 10000.
        float stoppingDistance = useMinimumV ? contentSpacing / 2f : v / 2f * ( v / a ); // minimum velocity = half stoppingDistance! ( + EndScroll will snap to nearest position if it has gone past second position ).

        float startPosition = content.localPosition.x;
        float endPosition = startPosition + stoppingDistance * direction;

        // Make sure we don't scroll outside bounds:
        endPosition = GetClosestPositionWithinBounds( endPosition );
        // Make sure we scrolll to a centered position:
        endPosition = GetClosestCenteredPosition( endPosition );

        // Recomputed because clamping and centering can flip or shorten the travel.
        direction = ( startPosition < endPosition ) ? 1f : -1f;
        stoppingDistance = Mathf.Abs( endPosition - startPosition );
        // Recalc deceleration:
        a = v / ( stoppingDistance / ( v / 2f ) ); // beginning speed / ( time taken = distance / ( beginning speed + end speed / 2 ))

        // Do not even start to scroll if stopping time is shorter than one "smoothDeltaTime"
        // (at ~60 sdt, stoppingTime > 0.01666675f);
        float stoppingTime = v / a;
        // The recomputed deceleration equals v squared over twice the distance, so speed reaches
        // zero exactly at endPosition after 2d/v seconds; e.g. v 3000 over 1000 units gives a =
        // 4500 and about 0.667 s. A zero distance makes a infinite and the time zero, so the loop
        // is skipped.
        if( stoppingTime > Time.smoothDeltaTime )
        {
            // Scroll v using deceleration:
            float t = 0f;
            float displacement = 0f;
            while( t < stoppingTime && !stopAfterScroll )
            {
                // Steps by smoothDeltaTime, so the final step may pass stoppingTime; EndScroll
                // then sets the exact end.
                t += Time.smoothDeltaTime;
                // displacement = velocity * time + 0.5 * acceleration * time * time
                displacement = v * t + 0.5f * -a * ( t * t );
                content.localPosition = Vector3.right * ( startPosition + displacement * direction );
                ScaleContent();
                yield return null;
            }
        }

        if( !stopAfterScroll )
        {
            EndScroll( endPosition );
        }
    }

    /// <summary>
    /// A positive direction moves content left by one spacing, to the item with the next higher
    /// index; zero or negative moves toward item 0.
    /// </summary>
    public void StepToNextItem( int direction )
    {
        if( direction > 0 )
        {
            StartCoroutine( CenterNextIconInDirection( -1f ) );
        }
        else 
        {
            StartCoroutine( CenterNextIconInDirection( 1f ) );
        }
    }

    private IEnumerator CenterNextIconInDirection( float direction )
    {
        stopAfterScroll = false;
        float currentPos = content.localPosition.x;
        float endPosition = currentPos + ( contentSpacing * direction );

        float dist = Mathf.Abs( currentPos - endPosition );
        while( dist > 2f && !stopAfterScroll )
        {
            // Scroll:
            currentPos = Mathf.MoveTowards( content.localPosition.x, endPosition, minimumScrollSpeed * Time.deltaTime );
            content.localPosition = Vector3.right * currentPos;
            ScaleContent();

            dist = Mathf.Abs( currentPos - endPosition );

            yield return null;
        }

        if( !stopAfterScroll )
        {
            EndScroll( endPosition );
        }
    }

    /// <summary>
    /// Shared finish for every snap path: places content exactly, rescales, and passes the final x
    /// to scrollEndedEvent listeners.
    /// </summary>
    private void EndScroll( float endPosition )
    {
        content.localPosition = Vector3.right * endPosition;
        ScaleContent();

        if( scrollEndedEvent != null )
        {
            scrollEndedEvent( endPosition );
        }
    }

    private float GetClosestPositionWithinBounds( float position )
    {
        if( position > menuStartMaxX )
        {
            position = menuStartMaxX;
        }
        else if( position < menuEndMinX )
        {
            position = menuEndMinX;
        }
        return position;
    }

    /// <summary>
    /// Scans every item's centered x and keeps the nearest; ties keep the lower index, and with no
    /// items the input comes back unchanged.
    /// </summary>
    private float GetClosestCenteredPosition( float position )
    {
        bool isFirst = true; // The very first value will always be the closest, even if it's not closer than IEEE float val epsilon
        float closestPosition = position;
        float closestDist = 0f;
        for( int i = 0; i < menuItems.Length; i++ )
        {
            float centeredPosition = menuStartMaxX - ( i * contentSpacing );

            float dist = Mathf.Abs( centeredPosition - position );
            if( isFirst || dist < closestDist )
            {
                isFirst = false;
                closestDist = dist;
                closestPosition = centeredPosition;
            }
        }
        return closestPosition;
    }

    /// <summary>
    /// Same nearest search, limited to centered positions between intervalStart and intervalEnd
    /// inclusive; when none qualify, position comes back unchanged so the caller ends where it is.
    /// </summary>
    private float GetClosestCenteredPositionInInterval( float intervalStart, float intervalEnd, float position )
    {
        List<float> centeredPositionsInInterval = new List<float>();
        for( int i = 0; i < menuItems.Length; i++ )
        {
            float centeredPosition = menuStartMaxX - ( i * contentSpacing );
            // start >= x >= end
            if( centeredPosition <= intervalStart && centeredPosition >= intervalEnd )
            {
                centeredPositionsInInterval.Add( centeredPosition );
            }
        }

        bool isFirst = true;
        float closestPosition = position;
        float closestDist = 0f;
        for( int i = 0; i < centeredPositionsInInterval.Count; i++ )
        {
            float dist = Mathf.Abs( centeredPositionsInInterval[i] - position );
            if( isFirst || dist < closestDist )
            {
                isFirst = false;
                closestDist = dist;
                closestPosition = centeredPositionsInInterval[i];
            }
        }
        return closestPosition;
    }

    private void ScaleContent()
    {
        for( int i = 0; i < menuItems.Length; i++ )
        {
            // currentX = distance to middle
            float currentXDistanceFromCenter = Mathf.Abs( menuItems[i].position.x - halfScreenX ) / menuCanvasRect.localScale.x;
            // Items within one spacing of the center ease between originalScale and minimumScale;
            // farther ones are pinned at minimumScale.
            if( currentXDistanceFromCenter < contentSpacing )
            {
                // New scale - lerp between original scale ( 1 ) and a scale using minimumScale as its absolute value:
                float newScale = EaseInOutQuad( currentXDistanceFromCenter, originalScale, itemScaleChange, contentSpacing );
                menuItems[i].localScale = Vector3.one * newScale;
            }
            else // set min scale
            {
                menuItems[i].localScale = Vector3.one * minimumScale;
            }
        }
    }

    /// <summary>
    /// Quadratic ease-in-out from startScale at 0 to startScale + scaleChange at lengthX; with
    /// scale 1, change -0.25 and length 500, distance 125 gives 0.96875, 250 gives 0.875 and 500
    /// gives 0.75.
    /// </summary>
    private float EaseInOutQuad( float currentX, float startScale, float scaleChange, float lengthX )
    {
        currentX /= lengthX / 2f;
        if( currentX < 1f )
        {
            return ( scaleChange / 2f * currentX * currentX ) + startScale;
        }
        currentX--;
        return ( -scaleChange / 2f ) * ( currentX * ( currentX - 2f ) - 1f ) + startScale;
    }
}
