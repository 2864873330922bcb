/*
 * A condition that reports whether one target, or a pair of targets, is still alive according to
 * an IDamageable found on the object or on its parents. In single mode it checks either its own
 * GameObject or the Target variable, and keeps the looked-up component until the checked object
 * changes. In pair mode it checks Target together with a second object that defaults to this
 * tree's root, and looks up both components only once. OnAwake also copies the root's Enemy speed,
 * acceleration and rotation speed into shared floats for other tasks to read.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Basic.UnityBehaviour
{
    [TaskCategory("Basic/Behaviour")]
    [TaskDescription("Checks if the object is not null if not it Returns Success.")]
    public class ObjectIsAlive : Conditional
    {
        public bool TargetBoth;
        public bool TargetSelf;
        public SharedGameObject Target;
        private SharedGameObject Target2;
        public SharedGameObject Self;
        protected GameObject _currentTarget;
        protected Tactical.IDamageable health;
        private SharedGameObject targetSelfObj = new SharedGameObject();
        protected Tactical.IDamageable health2;
        private bool alive1 = true;
        private bool alive2 = true;
        public SharedFloat BaseSpeed;
        public SharedFloat BaseAcceleration;
        public SharedFloat BaseRotationSpeed;

        // Get the original settings of the enemy so they can be set to the original setting when needed.
        public override void OnAwake()
        {
            // Self is written before the Enemy lookup, so a root without an Enemy still sets Self
            // but leaves the three Base values untouched.
            Self.Value = transform.root.gameObject;

           Enemy enemy = Self.Value.GetComponent<Enemy>();
            if (enemy == null)
            {
                return;
            }
            BaseSpeed.Value = enemy.Speed;
            BaseAcceleration.Value = enemy.Acceleration;
            BaseRotationSpeed.Value = enemy.RotationSpeed;
        }

        // Returns success if the object is not null, if object is null it returns failure.
        public override TaskStatus OnUpdate()
        {
            
            if (!TargetBoth)
            {
                targetSelfObj.Value = TargetSelf ? gameObject : Target.Value;
                if (targetSelfObj == null || targetSelfObj.Value == null)
                {
                    return TaskStatus.Failure;
                }
               

                // The component lookup runs only when the checked object differs from the cached
                // one, so the search is not repeated every tick; OnReset clears _currentTarget to
                // force a new lookup.
                if ((_currentTarget != targetSelfObj.Value) || _currentTarget == null)
                {
                    health = targetSelfObj.Value.GetComponent<Tactical.IDamageable>();
                    if (health == null)
                    {
                        // Falling back to parents lets a target that is a child of the damageable
                        // object still resolve.
                        health = targetSelfObj.Value.GetComponentInParent<Tactical.IDamageable>();
                    }

                    _currentTarget = targetSelfObj.Value;
                }

                if (health == null)
                {
                    return TaskStatus.Failure;
                }

                return health.IsAlive() ? TaskStatus.Success : TaskStatus.Failure;
            }
            else
            {
                if (Target.Value == null)
                {
                    // A missing Target marks the first side dead, which also blocks the component
                    // lookup below.
                    alive1 = false;
                }
                if(Target2 == null)
                {
                    Target2 = new SharedGameObject();
                }
                if (Target2.Value == null)
                {
                    Target2.Value = transform.root.gameObject;
                }
                // Components are looked up only while neither is cached and both sides are alive;
                // after that the cached components are reused even if Target changes.
                if (alive1 && alive2 && health == null && health2 == null)
                {
                    health = Target.Value.GetComponent<Tactical.IDamageable>();
                    health2 = Target2.Value.GetComponent<Tactical.IDamageable>();
                    if (health == null)
                    {
                        health = Target.Value.GetComponentInParent<Tactical.IDamageable>();
                    }

                    if (health2 == null)
                    {
                        health2 = Target2.Value.GetComponentInParent<Tactical.IDamageable>();
                    }
                }

                if (health != null)
                {
                    alive1 = health.IsAlive();
                }

                if (health2 != null)
                {
                    alive2 = health2.IsAlive();
                }
             
                return (alive1 && alive2) ? TaskStatus.Success : TaskStatus.Failure;
            }

            
        }

        public override void OnReset()
        {
            _currentTarget = null;
        }
    }
}
