/*
 * Base class for movement tasks that steer a NavMeshAgent and keep its speeds in step with an
 * owning Enemy or AllyShip. OnAwake caches the agent and any Enemy on this object or a parent, and
 * copies that Enemy's speeds into both the current and maximum shared variables. Subclasses call
 * SetDestination, Stop and the speed helpers. Each speed helper writes the same value to the owner
 * component, the agent and the shared variable, so all three agree. OnStart pushes the shared
 * speeds into the agent and resumes it, and OnEnd or OnBehaviorComplete stop it again.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine.AI;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    public abstract class NavMeshMovement : Movement
    {
        [Tooltip("The speed of the agent/ship")]
        public SharedFloat speed;
        /// <summary>
        /// Upper bound for the SetSpeed clamp, and the value that ResetSpeed and OnReset restore.
        /// </summary>
        public SharedFloat maxSpeed = 0;

        [Tooltip("The angular speed of the agent/ship")]
        public SharedFloat rotationSpeed;
        public SharedFloat maxRotationSpeed = 0;

        [Tooltip("The agent has arrived when the destination is less than the specified amount")]
        [SerializeField] public SharedFloat arriveDistance = 0.2f;
		[Tooltip("Should the NavMeshAgent be stopped when the task ends?")]
		[SerializeField] public SharedBool stopOnTaskEnd = true;
		public SharedGameObject target;

        protected NavMeshAgent navMeshAgent;
        protected Enemy enemy;
        protected AllyShip ally;

		public override void OnAwake()
        {
            navMeshAgent = GetComponent<NavMeshAgent>();
            enemy = gameObject.GetComponentInParent<Enemy>();
            if (enemy != null)
            {
                maxSpeed.Value = enemy.Speed;
                speed.Value = maxSpeed.Value;
                maxRotationSpeed.Value = enemy.RotationSpeed;
                rotationSpeed.Value = maxRotationSpeed.Value;
            }
        }

        public override void OnStart()
        {
            navMeshAgent.speed = speed.Value;
            navMeshAgent.angularSpeed = rotationSpeed.Value;
            // Resuming undoes a Stop left over from an earlier run of the task.
            navMeshAgent.Resume();
        }

        public override TaskStatus OnUpdate()
        {
            return base.OnUpdate();
        }

        protected override bool SetDestination(Vector3 destination)
        {
            // The agent is resumed first so that a destination set after Stop actually moves it.
            navMeshAgent.Resume();
            return navMeshAgent.SetDestination(destination);
        }

        protected override void UpdateRotation(bool update)
        {
            navMeshAgent.updateRotation = update;
        }

        protected override bool HasPath()
        {
            // Returns false once the remaining distance is within arriveDistance, even if the
            // agent still holds a path.
            return navMeshAgent.hasPath && navMeshAgent.remainingDistance > arriveDistance.Value;
        }

        protected override Vector3 Velocity()
        {
            return navMeshAgent.velocity;
        }

        protected bool SamplePosition(Vector3 position)
        {
            NavMeshHit hit;
            // With an unlimited search radius over every area, this succeeds whenever some NavMesh
            // point can be found at any distance. It therefore does not test whether the position
            // itself lies on the mesh.
            return NavMesh.SamplePosition(position, out hit, float.MaxValue, NavMesh.AllAreas);
        }
        
        protected override bool HasArrived()
        {
            // Treating a pending path as infinitely far keeps the agent from counting as arrived
            // before its path exists.
            var remainingDistance = navMeshAgent.pathPending ? float.PositiveInfinity : navMeshAgent.remainingDistance;

            return remainingDistance <= arriveDistance.Value;
        }

        protected override void Stop()
        {
            // Each stop hands rotation updates back to the agent, undoing any
            // UpdateRotation(false) a subclass made.
            UpdateRotation(true);
            // The agent is told to stop only while it is on a NavMesh; off the mesh, only the
            // rotation flag changes.
            if (navMeshAgent.isOnNavMesh)
            {
                navMeshAgent.Stop();
            }
        }

        public override void OnEnd()
        {
            if (stopOnTaskEnd.Value)
            {
                Stop();
            }
            else
            {
                UpdateRotation(true);
            }
		}

        public override void OnBehaviorComplete()
        {
            Stop();
		}

        public override void OnReset()
        {
            if (enemy != null)
            {
                enemy.Speed = maxSpeed.Value;
                enemy.RotationSpeed = maxRotationSpeed.Value;
            }
            else
            {
                ally.Speed = maxSpeed.Value;
                ally.RotationSpeed = maxRotationSpeed.Value;
            }
            // This resets arriveDistance to 1, which differs from the field's 0.2 initializer.
            arriveDistance = 1;
            stopOnTaskEnd = true;
        }

        protected void ResetAll()
        {
            ResetSpeed();
            ResetRotationSpeed();
        }

        protected void SetSpeed(float _speed, bool overrideMaxSpeed = false)
        {
            if(enemy != null)
            {
                // The speed is clamped to [0, maxSpeed] unless overridden. With maxSpeed 8, a
                // request of 12 becomes 8 and -1 becomes 0, while overrideMaxSpeed keeps 12.
                enemy.Speed = overrideMaxSpeed ? _speed : Mathf.Clamp(_speed, 0, maxSpeed.Value);
                navMeshAgent.speed = enemy.Speed;
                speed.Value = enemy.Speed;
            } 
            else
            {
                ally.Speed = overrideMaxSpeed ? _speed : Mathf.Clamp(_speed, 0, maxSpeed.Value);
                navMeshAgent.speed = ally.Speed;
                speed.Value = ally.Speed;
            }
        }

        protected void ResetSpeed()
        {
            if (enemy != null)
            {
                enemy.Speed = maxSpeed.Value;
                navMeshAgent.speed = enemy.Speed;
                speed.Value = enemy.Speed;
            }
            else
            {
                ally.Speed = maxSpeed.Value;
                navMeshAgent.speed = ally.Speed;
                speed.Value = ally.Speed;
            }
        }

        protected void SetRotationSpeed(float _rotationSpeed, bool overrideMaxRotationSpeed = false)
        {
            if (enemy != null)
            {
                // Same clamp as SetSpeed, bounded by maxRotationSpeed instead.
                enemy.RotationSpeed = overrideMaxRotationSpeed ? _rotationSpeed : Mathf.Clamp(_rotationSpeed, 0, maxRotationSpeed.Value);
                navMeshAgent.angularSpeed = enemy.RotationSpeed;
                rotationSpeed.Value = enemy.RotationSpeed;
            }
            else
            {
                ally.RotationSpeed = overrideMaxRotationSpeed ? _rotationSpeed : Mathf.Clamp(_rotationSpeed, 0, maxRotationSpeed.Value);
                navMeshAgent.angularSpeed = ally.RotationSpeed;
                rotationSpeed.Value = ally.RotationSpeed;
            }
        }

        protected void ResetRotationSpeed()
        {
            if (enemy != null)
            {
                enemy.RotationSpeed = maxRotationSpeed.Value;
                navMeshAgent.angularSpeed = enemy.RotationSpeed;
                rotationSpeed.Value = enemy.RotationSpeed;
            }
            else
            {
                ally.RotationSpeed = maxRotationSpeed.Value;
                navMeshAgent.angularSpeed = ally.RotationSpeed;
                rotationSpeed.Value = ally.RotationSpeed;
            }
        }
    }
}
