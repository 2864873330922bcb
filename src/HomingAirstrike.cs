using System;
using UnityEngine;

/// <summary>
/// A homing missile of the player's specials. It flies straight at its target transform, turning
/// towards it as it moves, and explodes when it reaches it (or the last known position once the
/// target is gone).
/// </summary>
public class HomingAirstrike : Projectile
{
    [Tooltip("Degrees per second the missile turns towards its target.")]
    public float TurnRate = 180f;

    private Transform homingTarget;

    /// <summary>
    /// Unlike a shell, the first argument is the target to follow.
    /// </summary>
    public override void SetProjectile(Transform target, Vector3 targetPos, float damage, bool splash, Action<Vector3> onHit)
    {
        base.SetProjectile(null, targetPos, damage, splash, onHit);
        homingTarget = target;
    }

    protected override void Update()
    {
        if (!flying)
        {
            return;
        }

        if (homingTarget != null)
        {
            targetPosition = homingTarget.position;
        }

        Vector3 toTarget = targetPosition - transform.position;
        float step = Speed * Time.deltaTime;
        if (toTarget.magnitude <= Mathf.Max(step, HitRadius * 0.5f))
        {
            transform.position = targetPosition;
            Impact(targetPosition);
            return;
        }

        Quaternion goal = Quaternion.LookRotation(toTarget);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, goal, TurnRate * Time.deltaTime);
        // Closes in along its heading, and never flies away from the target.
        Vector3 direction = Vector3.Dot(transform.forward, toTarget) > 0f ? transform.forward : toTarget.normalized;
        transform.position += direction * step;
    }

    /// <summary>
    /// Fired by the player's side, so the player and its allies are spared.
    /// </summary>
    protected override bool IsFriendly(Transform target)
    {
        return SideOf(target) == 1;
    }
}
