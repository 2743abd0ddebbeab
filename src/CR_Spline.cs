/*
 * Evaluates a Catmull-Rom curve through a copied array of control points, spreading one parameter
 * t from 0 to 1 over all sections; ClosePath wraps a neighbour point onto each end of the array.
 */
using UnityEngine;

public class CR_Spline
{
    public Vector3[] pts;

    public CR_Spline(params Vector3[] pts)
    {
        this.pts = new Vector3[pts.Length];
        System.Array.Copy( pts, this.pts, pts.Length );
    }

    public Vector3 Interp( float t )
    {
        int numSections = pts.Length - 3;
        // With n points there are n-3 sections, and section i runs from pts[i+1] to pts[i+2]. For
        // example, 6 points and t=0.5 give 1.5, so section 1 with u=0.5; t=1 is clamped to the
        // last section with u=1.
        int currPt = Mathf.Min( Mathf.FloorToInt( t * numSections ), numSections - 1 );
        float u = t * numSections - ( float )currPt;

        Vector3 a = pts[ currPt ];
        Vector3 b = pts[ currPt + 1 ];
        Vector3 c = pts[ currPt + 2 ];
        Vector3 d = pts[ currPt + 3 ];

        return .5f * ( ( -a + 3f * b - 3f * c + d ) * ( u * u * u )
            + ( 2f * a - 5f * b + 4f * c - d ) * ( u * u ) + ( -a + c) * u + 2f * b );
    }

    public int GetCurrentPoint(float t)
    {
        int numSections = pts.Length - 3;
        return Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
    }

    public void ClosePath()
    {
        Vector3[] tempArray = new Vector3[ pts.Length + 2 ];
        System.Array.Copy( pts, 0, tempArray, 1, pts.Length );
        tempArray[ 0 ] = pts[ pts.Length - 2 ];
        tempArray[ tempArray.Length - 1 ] = pts[ 1 ];
        pts = tempArray;
    }
}
