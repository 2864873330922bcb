/*
 * Makes an allied ship fire, through the base Fireable path, at the position of whatever its
 * behavior agent orders it to attack. Spawned shells go on the PlayerFire layer. OnEnable hooks
 * the agent's attack event and raises the difficulty to the scene's when that is higher. On Hard
 * or Veteran it also listens for the player being registered. OnDisable removes the same handlers.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Utility;

public class AllyFireable : Fireable
{
    public BehaviorEventListener BehaviorAgent;
    private DifficultyType difficulty = DifficultyType.Easy;
    protected override void Start()
    {
        base.Start();
    }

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

        DifficultyType sceneDifficulty = (DifficultyType)Singleton<LoadInScenes>.Instance.Difficulty;

        // Difficulty only rises here, by enum order, so a scene value at or below the current one
        // is ignored, whether that is the Easy default or a value set through SetDifficulty.
        if (sceneDifficulty > difficulty)
        {
            difficulty = sceneDifficulty;
        }

        switch (difficulty)
        {
            case DifficultyType.Hard:
            case DifficultyType.Veteran:
                EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
                break;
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
    }

    public void SetDifficulty(DifficultyType type)
    {
        difficulty = type;
    }

    Ship player;

    private void EventManager_OnRegisterPlayer(Transform item)
    {
        player = item.GetComponent<Ship>();
    }

    protected override GameObject SpawnProjectile()
    {
        GameObject go = EventManager.RequestSpawnProjectile(shell);
        SetLayer(go);
        return go;
    }

    protected override void SetLayer(GameObject go)
    {
        go.SetLayerRecursively(LayerMask.NameToLayer("PlayerFire"));
    }
    
    private void FireCommand(Transform target)
    {
        OnFireCommand(target.position);
    }

    /// <summary>
    /// Only true clears the target; false does nothing.
    /// </summary>
    public void SetTarget(bool reset)
    {
        if (reset == true)
        {
            curTarget = null;
            return;
        }
    }

    #region Predict shooting

    public void SetTarget(Transform target)
    {
        curTarget = target;
    }

    private Vector3 projectedPosition = Vector3.zero;
    private float projectTime = -10f;

    private Vector3 GetProjectedPosition(DifficultyType type)
    {
        // Easy never computes a lead. Any other difficulty reuses the last result until one second
        // has passed since projectTime.
        if (type == DifficultyType.Easy || projectTime + 1f > Time.time)
        {
            return projectedPosition;
        }

        Ship shipComp = null;

        if (curTarget != null)
        {
            shipComp = curTarget.GetComponent<Ship>();
        }

        if (curTarget == null)
        {
            return projectedPosition;
        }

        Vector3 targetForward = curTarget.forward;

        float curSpeed = shipComp.CurrentSpeed;

        float distanceToTarget = Vector3.Distance(curTarget.position, transform.position);

        float timeToTarget = distanceToTarget / 350f;

        // Leads along the target's forward by speed times flight time times 1.5, with flight time
        // being distance / 350: at 700 units timeToTarget is 2, so a speed of 10 aims 30 units
        // ahead.
        projectedPosition = curTarget.position + curSpeed * timeToTarget * 1.5f * targetForward;

        // Hard adds a random shift of up to timeToTarget either way along forward, at most 2 units
        // in that example; other non-Easy difficulties keep the exact lead.
        if (type == DifficultyType.Hard)
            projectedPosition += curTarget.forward * Random.Range(-timeToTarget, timeToTarget);

        projectTime = Time.time;

        return projectedPosition;
    }

    #endregion
}
