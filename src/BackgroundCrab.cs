/*
 * Tints the shadow parts under this object according to its world height. Start collects the leaf
 * ShaderBuddyRecolorR children whose names lack "Stick". Each Update picks one colour from the y
 * position and pushes it into every collected shadow.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundCrab : MonoBehaviour
{
    public Color upperScreenShadowColor;
    public Color lowerScreenShadowColor;

    //Cached component:
    private List<ShaderBuddyRecolorR> recolorableShadows;
    private Transform mTransform;

    //Private
    private float recolorBetweenY = 5;

    void Start()
    {
        mTransform = transform;

        FindShadows();
    }

    //Go through children to find all recolorable shadows, and add them to list
    void FindShadows()
    {
        ShaderBuddyRecolorR[] shadows = GetComponentsInChildren<ShaderBuddyRecolorR>();

        recolorableShadows = new List<ShaderBuddyRecolorR>();
        for( int i=0; i<shadows.Length; i++ )
        {
            // Only childless shadows whose name lacks "Stick" are recoloured; the rest keep their
            // own colours.
            if( shadows[ i ].transform.childCount == 0 && !shadows[ i ].name.Contains( "Stick" ) )
            {
                recolorableShadows.Add( shadows[ i ] );
            }
        }
    }

	void Update()
    {
		UpdateShadowColor();
	}

    void UpdateShadowColor()
    {
        Color shadowColor = GetShadowColorMatchedToPosition();

        for( int i=0; i<recolorableShadows.Count; i++ )
        {
            recolorableShadows[ i ].color = shadowColor;
            recolorableShadows[ i ].shadingColor = shadowColor;

            recolorableShadows[ i ].ManualUpdate();
        }
    }

    Color GetShadowColorMatchedToPosition()
    {
        // At or above y=5 the upper colour is used, and at or below -5 the lower one. In between,
        // the colours blend: y=2.5 gives (5-2.5)/10 = 0.25 of the way to the lower colour.
        if( mTransform.position.y >= recolorBetweenY )
            return upperScreenShadowColor;

        if( mTransform.position.y <= -recolorBetweenY )
            return lowerScreenShadowColor;

        float recolorRange = recolorBetweenY * 2f;
        float yPosition = recolorBetweenY - mTransform.position.y;
        return Color.Lerp( upperScreenShadowColor, lowerScreenShadowColor, yPosition / recolorRange );
    }
}
