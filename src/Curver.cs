using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Treats every input point as a control point of one Bezier curve and resamples it. The result
/// passes through the first and last points only.
/// </summary>
public class Curver : MonoBehaviour
{
    /// <summary>
    /// These static buffers are reused on every call, so calls must not overlap.
    /// </summary>
    private static List<Vector3> points = new List<Vector3>();
    private static List<Vector3> curvedPoints = new List<Vector3>();

    /// <param name="smoothness">
    /// Layers of subdivisions.
    /// </param>
    public static void MakeSmoothCurve(ref Vector3[] arrayToCurve, float smoothness)
    {

        int pointsLength = 0;
        int curvedLength = 0;

        if (smoothness < 1.0f)
        {
            smoothness = 1.0f;
        }

        pointsLength = arrayToCurve.Length;

        // Example: 4 points with smoothness 2 give curvedLength 7, and the loop takes 8 samples at
        // t = 0, 1/7 … 1. Smoothness is rounded, so 1.4 acts as 1. An empty input gives -1, and
        // setting Capacity to that throws.
        curvedLength = (pointsLength * Mathf.RoundToInt(smoothness)) - 1;
        curvedPoints.Clear();
        curvedPoints.Capacity = curvedLength;

        float t = 0f;

        //literally add every new vector to new array
        for (int loop = 0; loop < curvedLength + 1; loop++)
        {
            t = Mathf.InverseLerp(0, curvedLength, loop);

            points.Clear();
            points.AddRange(arrayToCurve);

            // De Casteljau reduction: each pass blends neighbours at t until points[0] holds the
            // curve point.
            for (int i = pointsLength - 1; i > 0; i--)
            {
                for (int j = 0; j < i; j++)
                {
                    points[j] = (1 - t) * points[j] + t * points[j + 1];
                }
            }
            curvedPoints.Add(points[0]);
        }

        //back to initial array, bypassing the limitations of mutating an array while using ref
        arrayToCurve = curvedPoints.ToArray();
    }
}
