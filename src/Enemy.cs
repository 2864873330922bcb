using BehaviorDesigner.Runtime;
using UnityEngine;
using UnityEngine.AI;
using WelbeVel.Utility;

/// <summary>
/// An AI ship. Start puts the hull of its ShipType under it and announces it to the battle
/// (EventManager.RegisterEnemy; bosses are also marked as targets). Its behaviour tree steers it
/// through the NavMeshAgent, which then moves the ship; without an agent it sails like any ship.
/// </summary>
public class Enemy : CharacterShip
{
    [Header("Enemy")]
    public int Level;
    public string Name;
    public float Damage = 10f;
    public bool IsBoss;

    [SerializeField] private ShipType shipType;

    [HideInInspector] public NavMeshAgent Navigator;

    protected BehaviorTree behaviorTree;
    protected Health health;

    private Health hitSource;
    private Vector3 lastPosition;
    private bool agentPaused;

    public ShipType ShipType
    {
        get { return shipType; }
        set { shipType = value; }
    }

    protected override void Awake()
    {
        base.Awake();
        behaviorTree = GetComponentInChildren<BehaviorTree>();
        lastPosition = transform.position;
        FindParts();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        FindParts();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (Navigator != null && Navigator.enabled)
        {
            Navigator.isStopped = true;
        }
    }

    protected override void Start()
    {
        base.Start();
        FindParts();

        SpawnShip(ShipType.ToString());

        if (Navigator != null)
        {
            Navigator.speed = Speed;
            Navigator.angularSpeed = RotationSpeed;
        }
        lastPosition = transform.position;

        Register();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (hitSource != null)
        {
            hitSource.OnHit -= OnHealthHit;
            hitSource = null;
        }
    }

    /// <summary>
    /// With an agent, the agent moves the ship and the speed is read back from the distance it
    /// covered; a pause holds the tree and the agent until the pause ends.
    /// </summary>
    protected override void Navigation()
    {
        // Only a change of the pause touches the tree and the agent; otherwise the tree stops
        // and resumes the agent itself.
        if (paused != agentPaused)
        {
            agentPaused = paused;
            if (behaviorTree != null)
            {
                behaviorTree.enabled = !paused;
            }
            if (AgentDriven())
            {
                Navigator.isStopped = paused;
            }
        }

        if (!AgentDriven())
        {
            base.Navigation();
            return;
        }

        float deltaTime = Time.deltaTime;
        Vector3 position = transform.position;
        float speed = deltaTime > 0f ? Vector3.Distance(position, lastPosition) / deltaTime : 0f;
        lastPosition = position;

        if (!Mathf.Approximately(speed, currentSpeed))
        {
            currentSpeed = speed;
            OnSpeedChanged();
        }

        steerInput = 0f;
        throttleInput = 0f;
        brakeInput = 0f;
    }

    /// <summary>
    /// The agent moves an agent-driven ship, so the physics push is skipped for it.
    /// </summary>
    protected override void FixedUpdate()
    {
        if (!AgentDriven())
        {
            base.FixedUpdate();
        }
    }

    public void SetNavAgentPriority(int priority)
    {
        if (Navigator != null)
        {
            Navigator.avoidancePriority = priority;
        }
    }

    /// <summary>
    /// Runs on every hit: tells the battle which enemy was hit.
    /// </summary>
    protected virtual void OnTakenDamage()
    {
        EventManager.EnemyHit(transform);
    }

    /// <summary>
    /// Announces the ship to the battle: the radar, the AI lists, the kill count.
    /// </summary>
    protected virtual void Register()
    {
        EventManager.RegisterEnemy(transform);
        if (IsBoss)
        {
            EventManager.RegisterTargetEnemy(transform);
        }
    }

    /// <summary>
    /// Uses the hull's enemy data when it has one.
    /// </summary>
    protected override void InitializeShip(ShipObject obj)
    {
        if (obj != null && obj.EnemyData != null)
        {
            Data = obj.EnemyData;
        }
        base.InitializeShip(obj);
    }

    protected override Fireable AddFireableComponent()
    {
        return gameObject.AddComponent<EnemyFireable>();
    }

    /// <summary>
    /// The ship's Damage is shared by the guns of a slot.
    /// </summary>
    protected override void GetGunValues(int gunCount, out float damage, out float fireRate, out float range)
    {
        base.GetGunValues(gunCount, out damage, out fireRate, out range);
        damage = Damage / Mathf.Max(gunCount, 1);
    }

    protected override void SetShipLayer(GameObject go)
    {
        UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("Enemy"), LayerMask.NameToLayer("Guns"));
        AddVisibility(go);
    }

    /// <summary>
    /// Lets the hull's renderer report when the ship comes into view.
    /// </summary>
    protected void AddVisibility(GameObject go)
    {
        ShipInfo info = go.GetComponent<ShipInfo>();
        if (info != null && info.MeshRenderer != null && info.MeshRenderer.GetComponent<IsShipVisible>() == null)
        {
            info.MeshRenderer.gameObject.AddComponent<IsShipVisible>();
        }
    }

    private bool AgentDriven()
    {
        return Navigator != null && Navigator.enabled && Navigator.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// The health and the agent may be added after this component (SetAI adds them in order), so
    /// they are looked up again until found.
    /// </summary>
    private void FindParts()
    {
        if (Navigator == null)
        {
            Navigator = GetComponentInChildren<NavMeshAgent>();
        }
        if (behaviorTree == null)
        {
            behaviorTree = GetComponentInChildren<BehaviorTree>();
        }
        if (health == null)
        {
            health = GetComponent<Health>();
        }
        if (health != null && health != hitSource)
        {
            if (hitSource != null)
            {
                hitSource.OnHit -= OnHealthHit;
            }
            hitSource = health;
            hitSource.OnHit += OnHealthHit;
        }
    }

    private void OnHealthHit()
    {
        OnTakenDamage();
    }
}
