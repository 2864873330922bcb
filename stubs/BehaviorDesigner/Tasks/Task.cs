// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.Tasks.Task (Opsive) and its Action, Conditional, ParentTask, Composite and BehaviorReference kinds.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus
    {
        Inactive,
        Failure,
        Success,
        Running
    }

    /// <summary>None, Self (re-checks its own earlier conditionals), LowerPriority (its conditionals can stop later siblings of its parent), Both.</summary>
    public enum AbortType
    {
        None,
        Self,
        LowerPriority,
        Both
    }

    /// <summary>
    /// A node of a behaviour tree. Its Behavior calls OnAwake once, then OnStart when the node starts,
    /// OnUpdate each tick while it returns Running, and OnEnd when it returns Success or Failure.
    /// </summary>
    public abstract class Task
    {
        protected GameObject gameObject;
        protected Transform transform;

        /// <summary>The Behavior running this task.</summary>
        public Behavior Owner { get; private set; }

        public string FriendlyName { get; set; }

        // Runtime state kept by the Behavior.
        internal bool started;
        internal TaskStatus lastStatus = TaskStatus.Inactive;

        internal void SetOwner(Behavior owner)
        {
            Owner = owner;
            gameObject = owner != null ? owner.gameObject : null;
            transform = owner != null ? owner.transform : null;
            started = false;
            lastStatus = TaskStatus.Inactive;
        }

        public virtual void OnAwake()
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }

        public virtual void OnEnd()
        {
        }

        public virtual void OnReset()
        {
        }

        /// <summary>Called on every task when the tree stops.</summary>
        public virtual void OnBehaviorComplete()
        {
        }

        /// <summary>Called on every task when a stopped tree starts again.</summary>
        public virtual void OnBehaviorRestart()
        {
        }

        protected T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        protected Coroutine StartCoroutine(IEnumerator routine)
        {
            return Owner.StartCoroutine(routine);
        }
    }

    public abstract class Action : Task
    {
    }

    public abstract class Conditional : Task
    {
    }

    /// <summary>
    /// A node with children. Each tick the Behavior asks CanExecute, runs the child at
    /// CurrentChildIndex and reports the result through OnChildExecuted; a running child resumes on
    /// the next tick. The node returns the status of the last child run.
    /// </summary>
    public abstract class ParentTask : Task
    {
        List<Task> children = new List<Task>();

        internal Task runningChild;
        internal int runningIndex = -1;

        public List<Task> Children
        {
            get { return children; }
            set { children = value ?? new List<Task>(); }
        }

        public virtual int CurrentChildIndex()
        {
            return 0;
        }

        public virtual bool CanExecute()
        {
            return true;
        }

        public virtual void OnChildExecuted(TaskStatus childStatus)
        {
        }

        /// <summary>A conditional abort restarted the branch at childIndex.</summary>
        public virtual void OnConditionalAbort(int childIndex)
        {
        }
    }

    public abstract class Composite : ParentTask
    {
        public AbortType AbortType { get; set; }
    }

    /// <summary>
    /// Stands for the trees in externalBehaviors: when its Behavior builds the tree, this node is
    /// replaced by a copy of the first referenced tree's root, and that tree's variables are added.
    /// </summary>
    public class BehaviorReference : Action
    {
        public ExternalBehavior[] externalBehaviors;

        public virtual ExternalBehavior[] GetExternalBehaviors()
        {
            return externalBehaviors;
        }
    }
}
