/*
 * Enemy ship weapons that fire at whatever the behaviour agent or a self-built detection sphere
 * names as a target. Start builds a child trigger with EnemyDetection, and both its FireOnEnemy
 * and the agent's OnShipAttack feed FireCommand. FireCommand turns the target into an aim
 * position, leading the player's ship on harder difficulties, and passes it to the Fireable attack
 * with the guns turned toward it. Difficulty can only rise on enable, and it decides whether the
 * player reference arrives through EventManager.
 */
using UnityEngine;
using WelbeVel.Utility;

public class EnemyFireable : Fireable
{
    public BehaviorEventListener BehaviorAgent;
  
    private DifficultyType difficulty;

    private Ship player;
    private EnemyDetection firingTrigger;

    /// <summary>
    /// Starts 10 seconds in the past so the first projection is computed rather than served from
    /// the cache.
    /// </summary>
    private float projectTime = -10f;

    private Vector3 projectedPosition = Vector3.zero;

    private void OnEnable()
    {
        if (!BehaviorAgent)
        {
            BehaviorAgent = GetComponentInChildren<BehaviorEventListener>();
        }

        if (BehaviorAgent != null)
        {
            BehaviorAgent.OnShipAttack += FireCommand;
        }

        // A higher value set earlier through SetDifficulty is kept; the scene setting can only
        // raise it.
        DifficultyType newDifficulty = (DifficultyType)LoadInScenes.Instance.Difficulty;

        if (newDifficulty > difficulty)
        {
            difficulty = newDifficulty;
        }
        switch (difficulty)
        {
            case DifficultyType.Hard:
            case DifficultyType.Veteran:
                // Only these difficulties receive the player transform, which FireCommand needs to
                // recognise the player.
                EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
                break;
        }

        // Null on the first enable, because Start creates it afterwards; later enables restart its
        // loop.
        if (firingTrigger != null)
        {
            firingTrigger.enabled = true;
        }
    }

    private void OnDisable()
    {
        if (BehaviorAgent != null)
        {
            BehaviorAgent.OnShipAttack -= FireCommand;
        }
        switch (difficulty)
        {
            case DifficultyType.Hard:
            case DifficultyType.Veteran:
                EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
                break;
        }

        if (firingTrigger != null)
        {
            firingTrigger.enabled = false;
        }
    }

    public void SetDifficulty(DifficultyType type)
    {
        difficulty = type;
    }

    protected override void Start()
    {
        base.Start();

        // Trigger radius is 500 for controllable weapons and 250 otherwise.
        float distance = (Controllable == true) ? 500 : 250;

        GameObject go = new GameObject();
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localEulerAngles = Vector3.zero;
        go.layer = LayerMask.NameToLayer("PlayerTriggers");
        go.name = "PlayerDetection" + SlotType;
        SphereCollider col = go.AddComponent<SphereCollider>();
        col.radius = distance;
        col.isTrigger = true;

        firingTrigger = go.AddComponent<EnemyDetection>();
        firingTrigger.FireOnEnemy.AddListener(FireCommand);
    }

    private void EventManager_OnRegisterPlayer(Transform item)
    {
        player = item.GetComponent<Ship>();
    }

    protected override GameObject SpawnProjectile()
    {
        // Obtained from EventManager's projectile request rather than Instantiate, then moved to
        // the EnemyFire layer.
        GameObject p = EventManager.RequestSpawnProjectile(shell);
        SetLayer(p);

        return p;
   
    }

    protected override void SetLayer(GameObject go)
    {
        go.SetLayerRecursively(LayerMask.NameToLayer("EnemyFire"));
    }

    private void FireCommand(Transform target)
    {
        // Both event sources keep calling while this component is disabled, so the call is dropped
        // here.
        if(enabled == false)
        {
            return;
        }

        // EnemyDetection sends null when it has no living target.
        if(target != null)
        {
            // Hard and Veteran (the difficulties that keep the player) lead the player's ship.
            OnFireCommand(player != null && target == player.transform ? GetProjectedPosition(difficulty) : target.position);
        }
    }

    /// <summary>
    /// reset true clears the target; otherwise the target becomes the player ship found by tag, or
    /// null if there is none.
    /// </summary>
    public void SetTarget(bool reset)
    {
        if(reset == true)
        {
            curTarget = null;
            return;
        }

        if (player == null)
        {
            GameObject go = GameObject.FindGameObjectWithTag("Player");
            player = go != null ? go.GetComponent<Ship>() : null;
        }

        curTarget = player != null ? player.transform : null;
    }

    private Vector3 GetProjectedPosition(DifficultyType type)
    {
        // Reuses the last projection while it is under one second old, and always on Easy.
        if (type == DifficultyType.Easy|| projectTime + 1f > Time.time)
        {
            return projectedPosition;
        }

        if (player == null)
        {
            GameObject go = GameObject.FindGameObjectWithTag("Player");
            player = go != null ? go.GetComponent<Ship>() : null;
        }

        if (player == null)
        {
            return projectedPosition;
        }

        //Do math
        Vector3 playerForward = player.transform.forward;
        float playerSpeed = player.CurrentSpeed;
        float distance = Vector3.Distance(player.transform.position, transform.position);
        // Example: a player 700 units away at speed 20 means 700/350 = 2 seconds of flight, so the
        // aim is 20 × 2 × 1.5 = 60 units ahead along the player's forward.
        float timeToHitPlayer = distance / 350f; // projectile speed is 350
        projectedPosition = player.transform.position + playerSpeed * timeToHitPlayer * 1.5f * (playerForward);

        if(type == DifficultyType.Hard)
        {
            // Hard adds a random forward or backward error of up to the flight time, ±2 units in
            // that example; Veteran keeps the exact lead.
            projectedPosition += player.transform.forward * UnityEngine.Random.Range(-timeToHitPlayer, timeToHitPlayer);
        }

        projectTime = Time.time;

        return projectedPosition;
    }

    protected override void OnFireCommand(Vector3 targetPosition, Transform target = null, bool noSpread = false)
    {
        // Only the position reaches the base, so target and noSpread take their defaults and
        // spread always applies.
        base.OnFireCommand(targetPosition);

        // Yaw toward the aim point, passed to each gun.
        float yRot = Quaternion.LookRotation(targetPosition - transform.position).eulerAngles.y;

        for (int i = 0; i < Guns.Count; i++)
        {
            Guns[i].Rotate(yRot);
        }
    }
}
