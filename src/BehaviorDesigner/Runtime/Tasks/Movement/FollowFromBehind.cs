/*
 * Keeps a NavMesh agent trailing a target GameObject by sending it to a point a set distance
 * behind the target, measured against the target's facing. OnStart seeds the last known target
 * position far enough away that the first OnUpdate always sets a destination. After that, a new
 * destination is set only when the target has moved at least moveDistance, and the agent is
 * stopped once it comes within stopDistance of the target. The task reports Running on every
 * update and never finishes on its own.
 */
using UnityEngine;
using System.Collections.Generic;using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    [TaskDescription("Follows the specified target using the Unity NavMesh.")]
    [TaskCategory("Movement")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=23")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
    public class FollowFromBehind : NavMeshMovement
    {
        [Tooltip("The GameObject that the agent is following")]
        public SharedFloat TargetDistance;
        public SharedFloat stopDistance;
        private Vector3 lastTargetPosition;
        private bool hasMoved;
        [Tooltip("Start moving towards the target if the target is further than the specified distance")]
        public SharedFloat moveDistance = 2;

        public override void OnStart()
        {
            base.OnStart();
            if (target.Value != null)
            {
                // The offset length is sqrt(3)*(moveDistance+1), which is above moveDistance for
                // any non-negative value. With moveDistance 2 the offset is (3,3,3), about 5.2, so
                // the first update sets a path.
                lastTargetPosition = target.Value.transform.position + Vector3.one * (moveDistance.Value + 1);
            }
            hasMoved = false;
        }

        public override TaskStatus OnUpdate()
        {
            if (target != null && target.Value != null)
            {
                Vector3 targetPosition = target.Value.transform.position;
                // lastTargetPosition holds the target's position when the destination was last set,
                // so this distance is how far the target has moved since then.
                float dist = (targetPosition - lastTargetPosition).magnitude;
                if (dist >= moveDistance.Value)
                {
                    SetDestination(TargetBehindPosition());
                    lastTargetPosition = targetPosition;
                    hasMoved = true;
                }
                else if (hasMoved)
                {
                    // This is measured from the agent to the target itself, not to the point
                    // behind it, so the agent halts only once it comes within stopDistance of the
                    // target.
                    float distFromDestination = (targetPosition - transform.position).magnitude;
                    if (distFromDestination < stopDistance.Value)
                    {
                        Stop();
                        hasMoved = false;
                        // Recording the position here means the target must move moveDistance
                        // again before the next path is set.
                        lastTargetPosition = targetPosition;
                    }
                }
            }

            return TaskStatus.Running;
        }
        private Vector3 TargetBehindPosition()
        {
            Vector3 newPos = target.Value.transform.position;
            // Example: a target at (0,0,10) facing +Z with TargetDistance 5 gives (0,0,5).
            newPos = newPos + -target.Value.transform.forward * TargetDistance.Value; 
            return newPos;
        }

        public override void OnReset()
        {
            base.OnReset();
            target = null;
            moveDistance = 2;
        }
    }
}
