/*
 * An ally ship driven by story commands: Wait, MoveToPoint and BecomeHostile switch the behavior
 * tree and firing cones and record the state, and any damage forces the hostile state. It also
 * tracks enemies announced through EventManager by root transform and keeps one as the current
 * target. That target is published to the global AllyTarget variable and to every AllyFireable
 * this ship created. Awake clears the target, registers this ship as an ally and hands
 * DestinationsHolder to the tree's WayPoint variable.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;

public class StoryAlly : Enemy {
    [HeaderAttribute("Story related stuff")]
    public GameObject FiringCones;
    private int curDestination = 0;
    private ExternalBehaviorTree original;
    public ExternalBehaviorTree AttackBehaviour;
    public ExternalBehaviorTree MoveToPointBehaviour;   
    public bool WaitOnStart = false;
    public StoryEnemyState state;
    public UnityEngine.Events.UnityEvent OnKilled;
    public System.Collections.Generic.List<GameObject> DestinationsHolder = new System.Collections.Generic.List<GameObject>();
    /// <summary>
    /// Root transforms of registered enemies, kept without duplicates; killed enemies are removed.
    /// </summary>
    private System.Collections.Generic.List<Transform> enemyTransforms = new System.Collections.Generic.List<Transform>();
    /// <summary>
    /// Filled by AddFireableComponent; each entry receives every target change.
    /// </summary>
    protected System.Collections.Generic.List<AllyFireable> allyFireables = new System.Collections.Generic.List<AllyFireable>();
    private Transform currentTarget;
    public float allyHealth;

    protected override void Awake()
    {
        base.Awake();
        
        currentTarget = null;

        // Starts with an empty global target, so nothing is aimed at until an enemy registers.
        var spot = new SharedGameObject();
        spot.Value = null;
        GlobalVariables.Instance.SetVariable("AllyTarget", spot);
        for (int i = allyFireables.Count - 1; i >= 0; i--)
        {
            allyFireables[i].SetTarget(null);
        }
        EventManager.RegisterAlly(transform);
        EventManager.OnRegisterEnemy += EventManager_OnRegisterEnemy;
        EventManager.OnEnemyKilled += EventManager_OnEnemyKilled;

        SharedGameObjectList spots = new SharedGameObjectList();
        spots.Value = DestinationsHolder;
        if (behaviorTree != null)
        {
            behaviorTree.SetVariable("WayPoint", spots);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.OnRegisterEnemy -= EventManager_OnRegisterEnemy;
        EventManager.OnEnemyKilled -= EventManager_OnEnemyKilled;
    }

    protected override void Start()
    {
        base.SpawnShip(ShipType.ToString());

        if (true == WaitOnStart)
        {
            Wait();
        }

        // A nonzero allyHealth replaces both the start and the current health after the ship is
        // spawned.
        if (allyHealth != 0)
        {
            health.StartHealth = allyHealth;
            health.SetHealth(allyHealth);
        }
        
    }

    protected override void Update()
    {
        base.Update();
    }

    public void Wait()
    {
        // A second Wait while already waiting does nothing.
        if (StoryEnemyState.Waiting == state)
        {
            return;
        }
        EventManager.HideAllyCommandScreen();
        behaviorTree.enabled = false;
        state = StoryEnemyState.Waiting;
    }

    public void MoveToPoint()
    {
        // The tree and cones are only switched when coming from another state; repeated calls
        // still show the command screen and advance curDestination.
        if (state != StoryEnemyState.Moving)
        {
            behaviorTree.ExternalBehavior = MoveToPointBehaviour;
            behaviorTree.enabled = true;
            FiringCones.SetActive(false);
        }
        EventManager.ShowAllyCommandScreen();
        curDestination++;
        state = StoryEnemyState.Moving;
    }

    public void BecomeHostile()
    {
        if (StoryEnemyState.Hostile == state)
        {
            return;
        }
        behaviorTree.ExternalBehavior = AttackBehaviour;
        behaviorTree.enabled = true;
        FiringCones.SetActive(true);
        state = StoryEnemyState.Hostile;
        EventManager.ShowAllyCommandScreen();
    }

    protected override void OnTakenDamage()
    {
        base.OnTakenDamage();
        // Any damage turns the ally hostile before the death check.
        BecomeHostile();
        if (false == health.IsAlive())
        {
            if (null != OnKilled)
            {
                OnKilled.Invoke();
            }
        }
    }

    protected override Fireable AddFireableComponent()
    {
        AllyFireable f = gameObject.AddComponent<AllyFireable>();
        allyFireables.Add(f);
        return f;
    }

    protected override void SetShipLayer(GameObject go)
    {
        // Passes the Ally and Guns layer indices to the recursive layer helper, then adds
        // IsShipVisible to the object of the mesh renderer that ShipInfo names.
        WelbeVel.Utility.UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("Ally"), LayerMask.NameToLayer("Guns"));
        go.GetComponent<ShipInfo>().MeshRenderer.gameObject.AddComponent<IsShipVisible>();
    }


    private void EventManager_OnEnemyKilled(Transform enemy)
    {
        Transform t = enemy.root;

        enemyTransforms.Remove(t);

        // A new random target is picked only if the killed one was current and others remain;
        // otherwise currentTarget is left as it was.
        if (t == currentTarget && enemyTransforms.Count > 0)
        {
            currentTarget = enemyTransforms[UnityEngine.Random.Range(0, enemyTransforms.Count)];
            CurrentTargetChanged();
        }
    }

    private void EventManager_OnRegisterEnemy(Transform enemy)
    {
        Transform t = enemy.root;
        if (false == enemyTransforms.Contains(t))
        {
            enemyTransforms.Add(t);

            // Only an enemy registered while no target is held becomes the target; later ones wait
            // in the list.
            if (currentTarget == null)
            {
                currentTarget = t;
                CurrentTargetChanged();
            }
        }
    }

    private void CurrentTargetChanged()
    {
        // The GameObject is converted to a SharedGameObject for the global variable.
        GlobalVariables.Instance.SetVariable("AllyTarget", (SharedGameObject)currentTarget.gameObject);
        for (int i = allyFireables.Count - 1; i >= 0; i--)
            allyFireables[i].SetTarget(currentTarget);
    }
}
