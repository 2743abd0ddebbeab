// Stand-in helper for the Unity engine's 2D physics queries (not Unity API): a collider's shape in world space
// (circles and polygon paths) with point, distance and cast tests.
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class Shape2D
    {
        public readonly List<Vector2[]> paths = new List<Vector2[]>();
        public bool isCircle;
        public Vector2 center;
        public float radius;

        public static Shape2D Circle(Vector2 c, float r) { return new Shape2D { isCircle = true, center = c, radius = r }; }

        public bool Contains(Vector2 p)
        {
            if (isCircle) return (p - center).sqrMagnitude <= radius * radius;
            bool inside = false;
            foreach (Vector2[] path in paths)
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                {
                    Vector2 a = path[i], b = path[j];
                    if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
                }
            return inside;
        }

        // The nearest point of the outline.
        public Vector2 ClosestOnOutline(Vector2 p)
        {
            if (isCircle)
            {
                Vector2 d = p - center;
                return center + (d.sqrMagnitude > 0f ? d.normalized : Vector2.up) * radius;
            }
            Vector2 best = p;
            float bestDist = float.PositiveInfinity;
            foreach (Vector2[] path in paths)
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                {
                    Vector2 q = ClosestOnSegment(p, path[j], path[i]);
                    float d = (q - p).sqrMagnitude;
                    if (d < bestDist) { bestDist = d; best = q; }
                }
            return best;
        }

        // 0 inside, else the distance to the outline.
        public float Distance(Vector2 p) { return Contains(p) ? 0f : (ClosestOnOutline(p) - p).magnitude; }

        public bool OverlapsCircle(Vector2 c, float r) { return Distance(c) <= r; }

        public bool Overlaps(Shape2D other)
        {
            if (other.isCircle) return OverlapsCircle(other.center, other.radius);
            if (isCircle) return other.OverlapsCircle(center, radius);
            foreach (Vector2[] path in other.paths) if (OverlapsPolygon(path)) return true;
            return false;
        }

        public bool OverlapsPolygon(Vector2[] poly)
        {
            var other = new Shape2D();
            other.paths.Add(poly);
            if (isCircle) return other.Distance(center) <= radius;
            foreach (Vector2 v in poly) if (Contains(v)) return true;
            foreach (Vector2[] path in paths)
            {
                foreach (Vector2 v in path) if (other.Contains(v)) return true;
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                    for (int k = 0, l = poly.Length - 1; k < poly.Length; l = k++)
                        if (SegmentsCross(path[j], path[i], poly[l], poly[k])) return true;
            }
            return false;
        }

        public Bounds Bounds(float z)
        {
            if (isCircle) return new Bounds(new Vector3(center.x, center.y, z), new Vector3(radius * 2f, radius * 2f, 0f));
            bool any = false;
            Vector2 min = Vector2.zero, max = Vector2.zero;
            foreach (Vector2[] path in paths)
                foreach (Vector2 v in path)
                {
                    if (!any) { min = max = v; any = true; }
                    min = Vector2.Min(min, v);
                    max = Vector2.Max(max, v);
                }
            var b = new Bounds();
            b.SetMinMax(new Vector3(min.x, min.y, z), new Vector3(max.x, max.y, z));
            return b;
        }

        // A circle of that radius (0: a ray) moved from origin along dir (unit or zero) up to maxDistance:
        // the distance at which it first touches this shape. Touching at the start gives 0.
        public bool Cast(Vector2 origin, Vector2 dir, float castRadius, float maxDistance, out float distance, out Vector2 point, out Vector2 normal)
        {
            distance = 0f;
            point = origin;
            normal = -dir;
            if (Distance(origin) <= castRadius)
            {
                point = castRadius > 0f && !Contains(origin) ? ClosestOnOutline(origin) : origin;
                return true;
            }
            if (dir.sqrMagnitude == 0f) return false;
            float best = float.PositiveInfinity;
            if (isCircle) best = RayCircle(origin, dir, center, radius + castRadius);
            else
                foreach (Vector2[] path in paths)
                    for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                    {
                        Vector2 a = path[j], b = path[i];
                        Vector2 e = b - a;
                        if (e.sqrMagnitude == 0f) continue;
                        Vector2 n = new Vector2(-e.y, e.x).normalized;
                        foreach (float side in new[] { 1f, -1f })
                        {
                            Vector2 off = n * side * castRadius;
                            float t = RaySegment(origin, dir, a + off, b + off);
                            if (t < best) best = t;
                        }
                        if (castRadius > 0f) { float t = RayCircle(origin, dir, a, castRadius); if (t < best) best = t; }
                    }
            if (float.IsPositiveInfinity(best) || best > maxDistance) return false;
            distance = best;
            Vector2 centroid = origin + dir * best;
            point = castRadius > 0f || !isCircle ? ClosestOnOutline(centroid) : centroid;
            Vector2 away = centroid - point;
            if (away.sqrMagnitude < 1e-12f) away = isCircle ? centroid - center : -dir;
            normal = away.normalized;
            if (castRadius == 0f && !isCircle)
            {
                // A ray's normal is the hit edge's, facing the ray.
                normal = EdgeNormalAt(point, dir);
            }
            return true;
        }

        Vector2 EdgeNormalAt(Vector2 p, Vector2 dir)
        {
            Vector2 bestN = -dir;
            float bestDist = float.PositiveInfinity;
            foreach (Vector2[] path in paths)
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                {
                    Vector2 e = path[i] - path[j];
                    if (e.sqrMagnitude == 0f) continue;
                    float d = (ClosestOnSegment(p, path[j], path[i]) - p).sqrMagnitude;
                    if (d >= bestDist) continue;
                    bestDist = d;
                    Vector2 n = new Vector2(-e.y, e.x).normalized;
                    bestN = Vector2.Dot(n, dir) > 0f ? -n : n;
                }
            return bestN;
        }

        internal static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float len = ab.sqrMagnitude;
            if (len == 0f) return a;
            float t = Mathf.Clamp01(Vector2.Dot(p - a, ab) / len);
            return a + ab * t;
        }

        static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

        static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float d1 = Cross(b - a, c - a), d2 = Cross(b - a, d - a), d3 = Cross(d - c, a - c), d4 = Cross(d - c, b - c);
            return ((d1 > 0f) != (d2 > 0f)) && ((d3 > 0f) != (d4 > 0f));
        }

        static float RaySegment(Vector2 o, Vector2 dir, Vector2 a, Vector2 b)
        {
            Vector2 e = b - a;
            float denom = Cross(dir, e);
            if (Mathf.Abs(denom) < 1e-12f) return float.PositiveInfinity;
            float t = Cross(a - o, e) / denom;
            float u = Cross(a - o, dir) / denom;
            return t >= 0f && u >= 0f && u <= 1f ? t : float.PositiveInfinity;
        }

        static float RayCircle(Vector2 o, Vector2 dir, Vector2 c, float r)
        {
            Vector2 m = o - c;
            float b = Vector2.Dot(m, dir);
            float cc = m.sqrMagnitude - r * r;
            if (cc > 0f && b > 0f) return float.PositiveInfinity;
            float disc = b * b - cc;
            if (disc < 0f) return float.PositiveInfinity;
            float t = -b - Mathf.Sqrt(disc);
            return t < 0f ? 0f : t;
        }
    }
}
