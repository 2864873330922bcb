/*
 * Launches an aircraft at an enemy when an airstrike special is used, subject to a cooldown. Event
 * handlers keep the current target and the player transform up to date. FireAirstrike falls back
 * to a nearby living non-player target. It then either spawns the prefab behind the main camera
 * with its behaviour tree aimed at that target, or, when it cannot fire, adds the airstrike back
 * to the account.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;

public class AirstrikeSpawner : MonoBehaviour
{
    public GameObject AircraftPrefab;

    Transform currentTarget;

    float previousFireTime;
    float fireCooldown = 3;
    float primaryFireCooldown = 1;

    public GameObject[] enableOnPrimaryFire;

    bool primaryFireAirstrike;
    protected Transform player;

    void OnEnable()
    {
        EventManager.OnSpecialUsed += EventManager_OnSpecialUsed;

        EventManager.OnTargetChanged += EventManager_OnTargetChanged;
        EventManager.OnRegisterPlayer += RegisterPlayer;

        // Starting the cooldown clock here means no strike can fire until a full cooldown has
        // passed after enabling.
        previousFireTime = Time.time;

        // With the carrier ability, the 1 second cooldown applies instead of 3, and blocked
        // strikes are not refunded.
        primaryFireAirstrike = Account.Instance.CurrentPlayerShipData.Ability == PlayerShipData.SpecialAbility.AircraftCarrier;
    }

    protected virtual void RegisterPlayer(Transform trans)
    {
        player = trans;
    }

    void OnDisable()
    {
        EventManager.OnSpecialUsed -= EventManager_OnSpecialUsed;

        EventManager.OnTargetChanged -= EventManager_OnTargetChanged;
        EventManager.OnRegisterPlayer -= RegisterPlayer;

        primaryFireAirstrike = false;
    }

    void EventManager_OnSpecialUsed(SpecialType type, int amount)
    {
        // Only a use reported with an amount of exactly 1 fires; any other amount is ignored.
        if (type == SpecialType.Airstrike && amount == 1)
        {
            FireAirstrike();
        }
    }

    void EventManager_OnTargetChanged(Transform target)
    {
        currentTarget = target;
    }

    void FireAirstrike()
    {
        if (currentTarget == null)
        {
            // The player must have been registered first, since FindClosedTarget reads its
            // position.
            currentTarget = FindClosedTarget(player);
        }

        // Example: with the last strike at 10 s and the 3 second cooldown, any call before 13 s is
        // blocked.
        if (currentTarget == null || TargetDead(currentTarget) || previousFireTime + (primaryFireAirstrike ? primaryFireCooldown : fireCooldown) > Time.time)
        {
            if (!primaryFireAirstrike)
            {
                // Puts back the charge that was spent, so a blocked strike costs the player
                // nothing.
                Account.Instance.SpecialPowerAmounts.Property[SpecialType.Airstrike]++;
            }
            return;
        }

        if (currentTarget != null)
        {
            previousFireTime = Time.time;

            Transform cam = Camera.main.transform;
            // The aircraft appears 10 units behind the camera and up to 200 units to either side,
            // 20 units above it, and takes only the camera's yaw.
            Vector3 localPos = cam.position + (-10f * cam.forward) + (Random.Range(-200f, 200f) * cam.right);
            Quaternion rotation = Quaternion.Euler(0, cam.eulerAngles.y, 0);

            GameObject go = Instantiate(AircraftPrefab, new Vector3(localPos.x, cam.position.y + 20, localPos.z), rotation);
            var tree = go.GetComponent<BehaviorTree>();
            // The prefab's BehaviorTree needs a SharedTransform variable named "Target"; otherwise
            // the cast yields null and the next line throws.
            var targetVariable = tree.GetVariable("Target") as SharedTransform;
            targetVariable.Value = currentTarget;
        }
    }

    /// <summary>
    /// A null transform, or one with no Health on itself or a parent, counts as dead, so it is
    /// never struck.
    /// </summary>
    public static bool TargetDead(Transform trans)
    {
        if (trans != null)
        {
            Health health = trans.GetComponent<Health>();
            if (health == null)
            {
                health = trans.GetComponentInParent<Health>();
            }

            if (health != null)
            {
                return !health.IsAlive();
            }
        }

        return true;
    }

    public static Transform FindClosedTarget(Transform player, float radius = 50f)
    {
        Transform target = null;

        var toCheck = Physics.OverlapSphere(player.position, radius);
        float distance = float.MaxValue;

        foreach (var item in toCheck)
        {
            var health = item.GetComponentInParent<Health>();

            if (health == null || !health.IsAlive() || health is PlayerHealth)
                continue;

            // Only depth along the camera's forward axis counts. A collider 30 units to the side
            // but level with the player scores 0 and beats one 5 units straight ahead.
            var projectionDist = Mathf.Abs(Vector3.Dot(player.position - item.transform.position, Camera.main.transform.rotation * Vector3.forward));

            if (projectionDist < distance)
            {
                distance = projectionDist;
                // Keeps the Health's transform rather than the collider's, and the first of equal
                // scores wins.
                target = health.transform;
            }
        }

        return target;
    }
}
