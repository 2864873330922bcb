using System;
using System.Collections.Generic;
using DaldeRio.Networking;
using UnityEngine;

/// <summary>
/// A shell. It flies in an arc from the muzzle to the aimed point and, on arrival or when it
/// touches a hull first, damages what it hit: chain shot the sails, scatter shot the crew, the rest
/// the hull. The shooter and its own side are never hit. Then it returns to its pool.
/// </summary>
public class Projectile : MonoBehaviour
{
    public ProjectileType Type = ProjectileType.Cannonball;

    [Tooltip("Units per second; the AI leads its shots with 350.")]
    public float Speed = 350f;

    [Tooltip("Radius around the impact point that counts as a hit.")]
    public float HitRadius = 6f;

    [Tooltip("Height of the arc as a share of the flight distance.")]
    public float ArcHeight = 0.1f;

    protected Transform shooter;
    protected Vector3 startPosition;
    protected Vector3 targetPosition;
    protected float damage;
    protected bool splash;
    protected Action<Vector3> onHit;
    protected bool flying;

    private float flightTime;
    private float elapsed;

    /// <summary>
    /// Launches the shell from firePos at target. With splash every hull within HitRadius is
    /// damaged, otherwise the nearest one. onHit (may be null) gets the impact point.
    /// </summary>
    public virtual void SetProjectile(Transform firePos, Vector3 target, float damage, bool splash, Action<Vector3> onHit)
    {
        shooter = firePos != null ? firePos.root : null;
        startPosition = transform.position;
        targetPosition = target;
        this.damage = damage;
        this.splash = splash;
        this.onHit = onHit;

        float distance = Vector3.Distance(startPosition, targetPosition);
        flightTime = Speed > 0f ? distance / Speed : 0f;
        elapsed = 0f;
        flying = true;

        if (distance > 0f)
        {
            transform.rotation = Quaternion.LookRotation(targetPosition - startPosition);
        }
    }

    protected virtual void Update()
    {
        if (!flying)
        {
            return;
        }

        elapsed += Time.deltaTime;
        float t = flightTime > 0f ? Mathf.Clamp01(elapsed / flightTime) : 1f;
        float height = ArcHeight * Vector3.Distance(startPosition, targetPosition) * 4f * t * (1f - t);
        transform.position = Vector3.Lerp(startPosition, targetPosition, t) + Vector3.up * height;

        if (t >= 1f)
        {
            Impact(targetPosition);
        }
    }

    /// <summary>
    /// A hull touched on the way is hit at once.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider other)
    {
        if (!flying || other == null)
        {
            return;
        }
        Health health = other.GetComponentInParent<Health>();
        if (health != null && !IsFriendly(health.transform.root))
        {
            Impact(transform.position);
        }
    }

    /// <summary>
    /// Returns the shell to the pool it came from, or destroys it when it was not pooled.
    /// </summary>
    public void DoSelfDestruct()
    {
        flying = false;
        onHit = null;
        EventManager.DespawnProjectile(gameObject);
        if (this != null && gameObject.activeInHierarchy)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Damages what lies at the point, reports the impact and removes the shell.
    /// </summary>
    protected void Impact(Vector3 point)
    {
        if (!flying)
        {
            return;
        }
        flying = false;

        List<Health> hit = FindTargets(point);
        for (int i = 0; i < hit.Count; i++)
        {
            if (shooter != null)
            {
                hit[i].lastAttacker = shooter;
            }
            hit[i].TakeDamage(damage, Type);
            NetworkGameObject networkShip = hit[i].GetComponent<NetworkGameObject>();
            if (networkShip != null)
            {
                // The hit ship's owner takes the same damage on its side.
                EventManager.NetworkPlayerReceivedDamage(networkShip, Type, damage);
            }
        }

        Action<Vector3> callback = onHit;
        if (callback != null)
        {
            callback(point);
        }

        DoSelfDestruct();
    }

    /// <summary>
    /// The living, non-friendly healths within HitRadius: all of them with splash, else the
    /// nearest.
    /// </summary>
    protected List<Health> FindTargets(Vector3 point)
    {
        List<Health> found = new List<Health>();
        Health nearest = null;
        float nearestDistance = float.MaxValue;

        Collider[] colliders = Physics.OverlapSphere(point, HitRadius);
        for (int i = 0; i < colliders.Length; i++)
        {
            Health health = colliders[i].GetComponentInParent<Health>();
            if (health == null || !health.IsAlive() || found.Contains(health) || IsFriendly(health.transform.root))
            {
                continue;
            }

            if (splash)
            {
                found.Add(health);
                continue;
            }

            float distance = (colliders[i].transform.position - point).sqrMagnitude;
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = health;
            }
        }

        if (!splash && nearest != null)
        {
            found.Add(nearest);
        }
        return found;
    }

    /// <summary>
    /// The shooter itself and ships of its side: enemies spare enemies, the player and allies
    /// spare each other. Props belong to no side. Online, the other player's ship is hostile to
    /// our own ship's shells, and the copies of its shells here hit no player's ship.
    /// </summary>
    protected virtual bool IsFriendly(Transform target)
    {
        if (shooter == null)
        {
            return false;
        }
        if (target == shooter)
        {
            return true;
        }
        NetworkGameObject shooterObject = shooter.GetComponent<NetworkGameObject>();
        if (shooterObject != null && target.GetComponent<NetworkGameObject>() != null)
        {
            // Online ships: only the shooter's owner decides what its shells hit.
            return !shooterObject.IsOwner();
        }
        int shooterSide = SideOf(shooter);
        return shooterSide != 0 && shooterSide == SideOf(target);
    }

    /// <summary>
    /// 1 for the player's side (the player and allies), -1 for enemies, 0 for props and anything
    /// else.
    /// </summary>
    protected static int SideOf(Transform root)
    {
        Health health = root.GetComponent<Health>();
        if (health is PlayerHealth || health is AllyHealth)
        {
            return 1;
        }
        if (health is EnemyHealth)
        {
            return -1;
        }

        CharacterShip ship = root.GetComponent<CharacterShip>();
        if (ship is PlayerShip || ship is AllyShip || ship is StoryAlly)
        {
            return 1;
        }
        if (ship is Enemy || root.GetComponent<GroundEnemy>() != null)
        {
            return -1;
        }
        return 0;
    }
}
