using UnityEngine;
using WelbeVel.Utility;

/// <summary>
/// The player's gun slot. On the single-player ship it fires on the fire button; network ships
/// call FireCommand themselves. It aims at the locked target, or along the camera's heading when
/// there is none, uses the ammo chosen in the HUD while the Account has some (cannonballs
/// otherwise), and reports each volley once per ship: ammo used, fire sound and shake, cooldown.
/// </summary>
public class PlayerFireable : Fireable
{
    private bool listening;
    private bool hasCameraYaw;
    private float cameraYaw;
    private float lastVolleyTime = -Mathf.Infinity;

    protected override void Start()
    {
        base.Start();
        buffer = ProjectileType;
        Listen(true);
    }

    private void OnEnable()
    {
        EventManager.OnTargetChanged += OnTargetChanged;
        EventManager.OnCameraYawChanged += OnCameraYawChanged;
        Listen(true);
    }

    private void OnDisable()
    {
        EventManager.OnTargetChanged -= OnTargetChanged;
        EventManager.OnCameraYawChanged -= OnCameraYawChanged;
        Listen(false);
    }

    /// <summary>
    /// Fires every loaded gun of the slot at the target.
    /// </summary>
    public override void FireCommand()
    {
        LoadAmmo();
        if (projectile == null)
        {
            return;
        }

        Vector3 targetPosition;
        if (curTarget != null)
        {
            targetPosition = curTarget.position;
        }
        else
        {
            Vector3 direction = hasCameraYaw ? Quaternion.Euler(0f, cameraYaw, 0f) * Vector3.forward : transform.forward;
            direction.y = 0f;
            targetPosition = transform.position + direction.normalized * range;
            targetPosition.y = 0f;
        }

        OnFireCommand(targetPosition, curTarget);
    }

    /// <summary>
    /// One report per volley of the ship, whichever of its slots fired first.
    /// </summary>
    protected override void OnGunFired()
    {
        base.OnGunFired();

        PlayerFireable lead = GetComponent<PlayerFireable>();
        if (lead.lastVolleyTime == Time.time)
        {
            return;
        }
        lead.lastVolleyTime = Time.time;

        EventManager.AmmoUsed(ProjectileType, 1);
        EventManager.CooldownChanged(1f, fireRate);
        if (Controller != null && Controller is Player)
        {
            EventManager.GunsFired(1f);
        }
    }

    /// <summary>
    /// Shells come from the battle's pool when there is one.
    /// </summary>
    protected override GameObject SpawnProjectile()
    {
        GameObject go = EventManager.RequestSpawnProjectile(shell);
        if (go == null)
        {
            return base.SpawnProjectile();
        }
        SetLayer(go);
        return go;
    }

    protected override void SetLayer(GameObject go)
    {
        go.SetLayerRecursively(LayerMask.NameToLayer("PlayerFire"));
    }

    /// <summary>
    /// Reloads the shell when the HUD changed the ammo, and falls back to cannonballs when the
    /// chosen ammo is used up.
    /// </summary>
    private void LoadAmmo()
    {
        if (ProjectileType != ProjectileType.Cannonball && ProjectileType != ProjectileType.None
            && EventManager.RequestAmmoAmount(ProjectileType) == 0)
        {
            ProjectileType = ProjectileType.Cannonball;
        }

        if (ProjectileType != buffer || projectile == null)
        {
            OnMyGunUpdated();
            buffer = ProjectileType;
        }
    }

    /// <summary>
    /// Only the single-player ship fires on the button; network ships send the shot first.
    /// </summary>
    private void Listen(bool on)
    {
        if (on && !listening && Controller != null && Controller is Player)
        {
            EventManager.OnFireInput += FireCommand;
            listening = true;
        }
        else if (!on && listening)
        {
            EventManager.OnFireInput -= FireCommand;
            listening = false;
        }
    }

    private void OnTargetChanged(Transform target)
    {
        curTarget = target;
    }

    private void OnCameraYawChanged(float yaw)
    {
        cameraYaw = yaw;
        hasCameraYaw = true;
    }
}
