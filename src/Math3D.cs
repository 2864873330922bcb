using UnityEngine;

/// <summary>
/// Vector helpers: random points in a box, cubic Bézier curves and closest points on segments.
/// </summary>
public static class Math3D
{
    /// <summary>
    /// A random vector with each component between the components of min and max.
    /// </summary>
    public static Vector3 RandomVector(Vector3 min, Vector3 max)
    {
        return new Vector3(Random.Range(min.x, max.x), Random.Range(min.y, max.y), Random.Range(min.z, max.z));
    }

    /// <summary>
    /// The point at t (0..1) on the cubic Bézier curve from p0 to p3 with control points p1 and
    /// p2.
    /// </summary>
    public static Vector3 CubicInterpolate(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float u = 1f - t;
        return (u * u * u) * p0 + (3f * u * u * t) * p1 + (3f * u * t * t) * p2 + (t * t * t) * p3;
    }

    /// <summary>
    /// The point of the segment from lineStart to lineEnd closest to point.
    /// </summary>
    public static Vector3 ProjectPointOnLineClamp(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
    {
        Vector3 line = lineEnd - lineStart;
        float lengthSqr = Vector3.Dot(line, line);
        if (lengthSqr <= 0f)
        {
            return lineStart;
        }
        float t = Mathf.Clamp01(Vector3.Dot(point - lineStart, line) / lengthSqr);
        return lineStart + line * t;
    }
}
