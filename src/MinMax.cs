using System;
using UnityEngine;

/// <summary>
/// A whole-number range read as a blend: Lerp(0) is Min and Lerp(1) is Max, LerpInvert the other
/// way round.
/// </summary>
[Serializable]
public class MinMax
{
    public int Min;
    public int Max;

    public float Lerp(float t)
    {
        return Mathf.Lerp(Min, Max, t);
    }

    public float LerpInvert(float t)
    {
        return Mathf.Lerp(Max, Min, t);
    }
}
