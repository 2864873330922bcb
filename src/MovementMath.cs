using UnityEngine;

/// <summary>
/// Maths for the AI's movement tasks.
/// </summary>
public static class MovementMath
{
    /// <summary>
    /// Where the target will be after the given seconds at the given velocity, in the target's
    /// own space (the caller turns it back with target.TransformPoint). Unless keepHeight is set
    /// the prediction stays at the target's height.
    /// </summary>
    public static Vector3 PredictedLocation(Transform target, Vector3 velocity, float seconds, bool keepHeight)
    {
        if (!keepHeight)
        {
            velocity.y = 0f;
        }
        Vector3 predicted = target.position + velocity * seconds;
        return target.InverseTransformPoint(predicted);
    }
}
