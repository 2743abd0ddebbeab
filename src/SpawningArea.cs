using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An area to spawn things in: a box the size of this object's scale, centred on its position.
/// </summary>
public class SpawningArea : MonoBehaviour
{
    private const int triesPerPosition = 10;

    /// <summary>
    /// Returns up to wantedAmount random positions inside the area, each the centre of a box of the
    /// given size that lies within the area and overlaps none of the others. Fewer come back when
    /// the area has no free room left after a few tries.
    /// </summary>
    public List<Vector3> GetRandomPositionsWithoutOverlap(int wantedAmount, Vector2 size)
    {
        List<Vector3> positions = new List<Vector3>();
        Vector3 center = transform.position;
        Vector3 extents = transform.lossyScale * 0.5f;
        float maxX = Mathf.Max(0f, Mathf.Abs(extents.x) - size.x * 0.5f);
        float maxY = Mathf.Max(0f, Mathf.Abs(extents.y) - size.y * 0.5f);

        for (int tries = 0; positions.Count < wantedAmount && tries < wantedAmount * triesPerPosition; tries++)
        {
            Vector3 position = new Vector3(center.x + Random.Range(-maxX, maxX), center.y + Random.Range(-maxY, maxY), center.z);
            bool overlaps = false;
            for (int i = 0; i < positions.Count && !overlaps; i++)
            {
                overlaps = Mathf.Abs(positions[i].x - position.x) < size.x && Mathf.Abs(positions[i].y - position.y) < size.y;
            }

            if (!overlaps)
            {
                positions.Add(position);
            }
        }

        return positions;
    }
}
