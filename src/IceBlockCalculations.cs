/*
 * Geometry for cutting a dropped block against the block below it, working on left and right x
 * edges. Each function tries the same three cases in order: a perfect fit, then the left edge
 * inside the lower block, then the right edge inside it. When none applies, each returns
 * nullFloat. Widths and centers come in pairs, and each center function takes the width computed
 * for the same case.
 */
using UnityEngine;

public static class IceBlockCalculations  
{
    /// <summary>
    /// Sentinel meaning no result; callers compare against it before using a width or center.
    /// </summary>
    public static float nullFloat = -999;
    public static float widthMinimumRequirement = 0.025f;
    /// <summary>
    /// Tolerance for a perfect fit, as a fraction of the lower block's width.
    /// </summary>
    static float perfectBoundsRequirements = 0.025f;

    public static float GetCutRectWidth(float leftPos, float rightPos, float previousLeftPos, float previousRightPos)
    {
        //Check for a perfect fit
        if (IsWithinPerfectBounds(leftPos, previousLeftPos, previousRightPos))
        {
            return (previousRightPos - previousLeftPos);
        }

        //Check good fit downsizing the width
        if (leftPos >= previousLeftPos && leftPos < previousRightPos)
        {
            // Left edge inside: the kept part runs from it to the lower right edge; for lower 0..2
            // and block 0.5..2.5 this gives width 1.5.
            return (previousRightPos - leftPos);
        }

        if (rightPos <= previousRightPos && rightPos > previousLeftPos)
        {
            // Right edge inside: the kept part runs from the lower left edge to the block's right
            // edge.
            return (rightPos - previousLeftPos);
        }

        return nullFloat;
    }

    public static float GetCutRectCenter(float leftPos, float rightPos, float previousLeftPos, float previousRightPos, float width)
    {
        //Check for a perfect fit
        if (IsWithinPerfectBounds(leftPos, previousLeftPos, previousRightPos))
        {
            return (previousLeftPos + width / 2);
        }

        //Check good fit downsizing the width
        if (leftPos >= previousLeftPos && leftPos < previousRightPos)
        {
            return (leftPos + width / 2);
        }

        if (rightPos <= previousRightPos && rightPos > previousLeftPos)
        {
            return (previousLeftPos + width / 2);
        }

        return nullFloat;
    }

    public static float GetSplinterRectWidth(float leftPos, float rightPos, float previousLeftPos, float previousRightPos)
    {
        //Check for a perfect fit
        if (IsWithinPerfectBounds(leftPos, previousLeftPos, previousRightPos))
        {
            // A perfect fit snaps to the lower block, so there is no overhang.
            return nullFloat;
        }

        //Check good fit downsizing the width
        if (leftPos >= previousLeftPos && leftPos < previousRightPos)
        {
            // For lower 0..2 and block 0.5..2.5, the overhang is 0.5 wide and its center is 2.25.
            return (rightPos - previousRightPos);
        }

        if (rightPos <= previousRightPos && rightPos > previousLeftPos)
        {
            return (previousLeftPos - leftPos);
        }

        return nullFloat;
    }

    public static float GetSplinterRectCenter(float leftPos, float rightPos, float previousLeftPos, float previousRightPos, float width)
    {
        //Check for a perfect fit
        if (IsWithinPerfectBounds(leftPos, previousLeftPos, previousRightPos))
        {
            return nullFloat;
        }

        //Check good fit downsizing the width
        if (leftPos >= previousLeftPos && leftPos < previousRightPos)
        {
            return (previousRightPos + width / 2);
        }

        if (rightPos <= previousRightPos && rightPos > previousLeftPos)
        {
            return (leftPos + width / 2);
        }

        return nullFloat;
    }

    public static bool IsWithinPerfectBounds(float leftPos, float previousLeftPos, float previousRightPos)
    {
        if (leftPos == previousLeftPos)
        {
            return true;
        }

        if (leftPos > previousLeftPos)
        {
            // A fit counts as perfect if the left edges differ by at most 2.5% of the lower width;
            // a lower width of 2 gives a tolerance of 0.05.
            return leftPos - previousLeftPos <= (previousRightPos - previousLeftPos) * perfectBoundsRequirements ? true : false;
        }
        else
        {
            return previousLeftPos - leftPos <= (previousRightPos - previousLeftPos) * perfectBoundsRequirements ? true : false;
        }
    }
}
