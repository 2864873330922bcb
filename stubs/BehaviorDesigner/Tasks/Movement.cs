// Stand-in for the Behavior Designer Movement Pack base classes (BehaviorDesigner.Runtime.Tasks.Movement): Movement and Follow.
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    /// <summary>Base of the movement tasks: the moving primitives each pathfinding kind supplies.</summary>
    public abstract class Movement : Action
    {
        protected abstract bool SetDestination(Vector3 destination);

        protected abstract void UpdateRotation(bool update);

        protected abstract bool HasPath();

        protected abstract Vector3 Velocity();

        protected abstract bool HasArrived();

        protected abstract void Stop();
    }

    /// <summary>
    /// Follows target on the NavMesh: sets a new destination whenever the target has moved
    /// moveDistance since the last one, and stops once within moveDistance of it. Never ends on its own.
    /// </summary>
    public class Follow : NavMeshMovement
    {
        public SharedFloat moveDistance = 2;

        Vector3 lastTargetPosition;
        bool hasMoved;

        public override void OnStart()
        {
            base.OnStart();
            if (target != null && target.Value != null)
            {
                lastTargetPosition = target.Value.transform.position + Vector3.one * (moveDistance.Value + 1);
            }
            hasMoved = false;
        }

        public override TaskStatus OnUpdate()
        {
            if (target == null || target.Value == null)
            {
                return TaskStatus.Failure;
            }
            Vector3 targetPosition = target.Value.transform.position;
            if ((targetPosition - lastTargetPosition).magnitude >= moveDistance.Value)
            {
                SetDestination(targetPosition);
                lastTargetPosition = targetPosition;
                hasMoved = true;
            }
            else if (hasMoved && (targetPosition - transform.position).magnitude < moveDistance.Value)
            {
                Stop();
                hasMoved = false;
                lastTargetPosition = targetPosition;
            }
            return TaskStatus.Running;
        }

        public override void OnReset()
        {
            base.OnReset();
            moveDistance = 2;
        }
    }
}
