/*
 * NavMesh task that sends the agent to a point fixed at start 50 units to its own right. It
 * re-issues that same destination every tick and stays Running indefinitely.
 */
namespace BehaviorDesigner.Runtime.Tasks.Movement {
    using UnityEngine;
    using System.Collections.Generic;

    [TaskDescription("Flanks the target from the left and right, without other agents")]
    [TaskCategory("Action")]
    [TaskIcon("Assets/Behavior Designer Tactical/Editor/Icons/{SkinColor}FlankIcon.png")]

    public class SingleFlank : NavMeshMovement {
        public SharedGameObject Target;
        [Tooltip("Optionally set an extra distance that the agents should first move towards. This will prevent the agents from crossing in front of the enemies")]
        public SharedFloat approachDistance = 2.0f;
        [Tooltip("Optionally set this value to reduce the speed by this factor when in range and flanking")]
        public SharedFloat speedReduction = 1;
        List<Vector3> destinationOffset = new List<Vector3>();

        float attackStartTime = -1;
        bool inPosition;
        float startAngle;
        Vector3 destination;

        // Once initialized with the targets, the agent will move into position
        public override void OnStart() {
            attackStartTime = -1;
            // Uses the agent's right axis and position at start; the destination does not follow
            // the agent or the target afterwards.
            destination = transform.position + transform.right * 50;  
            SetDestination(destination);
        }

        public override TaskStatus OnUpdate() {

             SetDestination(destination);

            return TaskStatus.Running;
        }
        
        // Reset the public properties back to their original values
        public override void OnReset() {
            base.OnReset();
            // Only approachDistance is restored here.
            approachDistance = 2.0f;
        }
    }
}
