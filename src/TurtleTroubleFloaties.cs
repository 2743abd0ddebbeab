/*
 * Chooses which floatie type a new landing platform gets. getRarity rolls Common, Uncommon or
 * Rare, and getType maps that rarity and an area index to an entry in the matching static table.
 * The tables are laid out by area: common and rare use the area index directly, and uncommon gives
 * each area two entries. GetNiceString turns a type into the text shown in score messages.
 */
using UnityEngine;

public class TurtleTroubleFloaties : MonoBehaviour
{
    #region Public list properties

    /// <summary>
    /// Indexed directly by area, so these four entries cover area indices 0 to 3.
    /// </summary>
    public static TurtleLandingPlatform.Type[] floatieCommons = new TurtleLandingPlatform.Type[] {
        TurtleLandingPlatform.Type.Ball,
        TurtleLandingPlatform.Type.Melon,
        TurtleLandingPlatform.Type.Can,
        TurtleLandingPlatform.Type.Barrel
    };
    /// <summary>
    /// Each area has two entries: area a uses indices 2a and 2a+1.
    /// </summary>
    public static TurtleLandingPlatform.Type[] floatieUncommons = new TurtleLandingPlatform.Type[] {
        TurtleLandingPlatform.Type.AirMatress,
        TurtleLandingPlatform.Type.Duck,
        TurtleLandingPlatform.Type.Boat,
        TurtleLandingPlatform.Type.Hat,
        TurtleLandingPlatform.Type.FlipFlop,
        TurtleLandingPlatform.Type.Croc,
        TurtleLandingPlatform.Type.Drum,
        TurtleLandingPlatform.Type.Sub
    };
    public static TurtleLandingPlatform.Type[] floatieRares = new TurtleLandingPlatform.Type[] {
        TurtleLandingPlatform.Type.Sandwich,
        TurtleLandingPlatform.Type.Pizza,
        TurtleLandingPlatform.Type.Poo,
        TurtleLandingPlatform.Type.Hotdog
    };

    #endregion

    #region Private list Properties



    #endregion

    #region Editor Accessor Properties



    #endregion

    #region Private Variables

    //floatie values
    static float commonPercentage = 60f;
    static float uncommonPercentage = 35f;

    #endregion

    #region Public methods

    public static TurtleLandingPlatform.Rarity getRarity()
    {
        // With int arguments Random.Range returns an int from 0 to 99. So 0-59 is Common (60%),
        // 60-94 is Uncommon (35%) and 95-99 is Rare (5%). For example, a roll of 95 equals 60 + 35
        // and is Rare.
        float percentage = Random.Range(0, 100);

        if (percentage >= commonPercentage && percentage < (commonPercentage + uncommonPercentage))
        {
            return TurtleLandingPlatform.Rarity.Uncommon;
        }
        if (percentage >= (commonPercentage + uncommonPercentage))
        {
            return TurtleLandingPlatform.Rarity.Rare;
        }

        return TurtleLandingPlatform.Rarity.Common;
    }

    /// <summary>
    /// A rarity not listed falls back to the common table. The area index must lie inside the
    /// tables, or the array lookup throws IndexOutOfRangeException.
    /// </summary>
    public static TurtleLandingPlatform.Type getType(TurtleLandingPlatform.Rarity rarity, int areaNumber)
    {
        switch (rarity)
        {
            case TurtleLandingPlatform.Rarity.Common:
                return commonType(areaNumber);
            case TurtleLandingPlatform.Rarity.Uncommon:
                return uncommonType(areaNumber);
            case TurtleLandingPlatform.Rarity.Rare:
                return rareType(areaNumber);
            default:
                return commonType(areaNumber);
        }
    }

    /// <summary>
    /// Only the three multi-word names get spaces; any other type is shown as its enum name.
    /// </summary>
    public static string GetNiceString(TurtleLandingPlatform.Type platformType)
    {
        switch(platformType)
        {
            case TurtleLandingPlatform.Type.AirMatress:
                return "Air Mattress";
            case TurtleLandingPlatform.Type.Hotdog:
                return "Hot Dog";
            case TurtleLandingPlatform.Type.FlipFlop:
                return "Flip Flop";
            default:
                return platformType.ToString();
        }
    }

    #endregion

    #region Observers



    #endregion

    #region Private methods

    private static TurtleLandingPlatform.Type commonType(int areaNumber)
    {
        return floatieCommons[areaNumber];
    }

    private static TurtleLandingPlatform.Type uncommonType(int areaNumber)
    {
        // The int overload excludes its max, so area 2 picks index 4 or 5 (FlipFlop or Croc) with
        // equal chance.
        return floatieUncommons[UnityEngine.Random.Range(areaNumber * 2, areaNumber * 2 + 2)];
    }

    private static TurtleLandingPlatform.Type rareType(int areaNumber)
    {
        return floatieRares[areaNumber];
    }

    #endregion

}
