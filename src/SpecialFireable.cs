using UnityEngine;
using WelbeVel;

/// <summary>
/// A special weapon of the player's ship (torpedo tube, missile rack). When the HUD spends a
/// charge of its special, it launches one shell from every launch point at the locked target, or
/// straight ahead when there is none.
/// </summary>
public class SpecialFireable : MonoBehaviour
{
    public SpecialType Type = SpecialType.Torpedo;

    [Tooltip("Launch points; the object itself when empty.")]
    public Transform[] FirePositions = new Transform[0];

    [Tooltip("How far ahead an unaimed launch goes.")]
    public float Range = 400f;

    private float baseDamage;
    private Transform target;

    /// <summary>
    /// The ship's damage at spawn, used when nobody answers the special-damage request.
    /// </summary>
    public void InitializeSpecial(float damage)
    {
        baseDamage = damage;
    }

    private void OnEnable()
    {
        EventManager.OnSpecialUsed += OnSpecialUsed;
        EventManager.OnTargetChanged += OnTargetChanged;
    }

    private void OnDisable()
    {
        EventManager.OnSpecialUsed -= OnSpecialUsed;
        EventManager.OnTargetChanged -= OnTargetChanged;
    }

    private void OnSpecialUsed(SpecialType type, int amount)
    {
        if (type == Type && amount > 0)
        {
            Launch();
        }
    }

    private void OnTargetChanged(Transform item)
    {
        target = item;
    }

    private void Launch()
    {
        ProjectileData data = Singleton<Database>.Instance.GetProjectile(Type == SpecialType.Missile ? ProjectileType.HomingMissile : ProjectileType.Torpedo);
        if (data == null || data.Shell == null)
        {
            return;
        }

        float damage = EventManager.RequestSpecialDamage(Type);
        if (damage <= 0f)
        {
            damage = baseDamage;
        }

        Transform[] points = FirePositions != null && FirePositions.Length > 0 ? FirePositions : new Transform[] { transform };
        for (int i = 0; i < points.Length; i++)
        {
            GameObject shell = EventManager.RequestSpawnProjectile(data.Shell);
            if (shell == null)
            {
                shell = Instantiate(data.Shell);
            }
            shell.transform.position = points[i].position;

            Vector3 aim = target != null ? target.position : points[i].position + transform.forward * Range;
            Projectile projectile = shell.GetComponent<Projectile>();
            if (projectile is HomingAirstrike)
            {
                projectile.SetProjectile(target, aim, damage, true, null);
            }
            else if (projectile != null)
            {
                projectile.SetProjectile(points[i], aim, damage, false, null);
            }
        }
    }
}
