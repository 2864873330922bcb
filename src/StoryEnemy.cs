using BehaviorDesigner.Runtime;
using UnityEngine;

/// <summary>
/// The enemy side of StoryAlly: a scripted enemy that can be held back (Wait) until the story sends
/// it in (BecomeHostile). Any hit turns it hostile.
/// </summary>
public class StoryEnemy : Enemy
{
    [Header("Story related stuff")]
    public GameObject FiringCones;
    public ExternalBehaviorTree AttackBehaviour;
    public bool WaitOnStart = false;
    public StoryEnemyState state;
    public UnityEngine.Events.UnityEvent OnKilled;

    protected override void Start()
    {
        base.Start();

        if (WaitOnStart)
        {
            Wait();
        }
        // Guns added by the spawn follow the current state.
        SetGunsActive(state != StoryEnemyState.Waiting);
    }

    /// <summary>
    /// Holds the enemy: its tree and guns stop until BecomeHostile.
    /// </summary>
    public void Wait()
    {
        if (StoryEnemyState.Waiting == state)
        {
            return;
        }
        BehaviorTree tree = GetTree();
        if (tree != null)
        {
            tree.enabled = false;
        }
        if (Navigator != null && Navigator.enabled)
        {
            Navigator.isStopped = true;
        }
        SetGunsActive(false);
        state = StoryEnemyState.Waiting;
    }

    public void BecomeHostile()
    {
        if (StoryEnemyState.Hostile == state)
        {
            return;
        }
        BehaviorTree tree = GetTree();
        if (tree != null)
        {
            if (AttackBehaviour != null)
            {
                tree.ExternalBehavior = AttackBehaviour;
            }
            tree.enabled = true;
        }
        if (Navigator != null && Navigator.enabled)
        {
            Navigator.isStopped = false;
        }
        if (FiringCones != null)
        {
            FiringCones.SetActive(true);
        }
        SetGunsActive(true);
        state = StoryEnemyState.Hostile;
    }

    protected override void OnTakenDamage()
    {
        base.OnTakenDamage();
        // Any damage turns the enemy hostile.
        BecomeHostile();
        if (health != null && !health.IsAlive() && OnKilled != null)
        {
            OnKilled.Invoke();
        }
    }

    /// <summary>
    /// Wait may run before this object's Awake (the sequence that holds it enables first).
    /// </summary>
    private BehaviorTree GetTree()
    {
        if (behaviorTree == null)
        {
            behaviorTree = GetComponentInChildren<BehaviorTree>();
        }
        return behaviorTree;
    }

    private void SetGunsActive(bool active)
    {
        for (int i = 0; i < fireables.Length; i++)
        {
            if (fireables[i] != null)
            {
                fireables[i].enabled = active;
            }
        }
    }
}
