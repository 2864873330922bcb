/*
 * NavMesh task that turns the agent broadside to its target. On the first tick it records which
 * side of the target the agent is on. From then on, each tick switches off the nav agent's own
 * rotation and slerps the root transform toward facing along the target's right or left axis. It
 * returns Running while conditionsAreNotMet is false.
 */
namespace BehaviorDesigner.Runtime.Tasks.Movement {
    using UnityEngine;
    using System;

    [TaskCategory("Action")]
    [TaskIcon("Assets/Behavior Designer Tactical/Editor/Icons/{SkinColor}FlankIcon.png")]

    public class SetFiringPosition : NavMeshMovement {
        public SharedFloat rotationSpeed = 1.0f;
        public SharedGameObject Target;
        public SharedFloat DistanceFromTarget;

        private bool changeToAttackPosition;
        private bool getOutOfAttackRange;
        private float targetIsOnSide;
        private bool sideIsSet;
        private bool conditionsAreNotMet;
       

        public override void OnStart() {
            ToggleNavMeshUpdate(true);
            changeToAttackPosition = false;
            getOutOfAttackRange = false;
            sideIsSet = false;
            // Stored as a squared distance.
            DistanceFromTarget.Value = TargetDistance();
            changeToAttackPosition = true;

        }

        /// <summary>
        /// The side is chosen on the first tick; each tick slerps the root rotation toward it,
        /// while the nav agent's own rotation is switched off.
        /// </summary>
        public override TaskStatus OnUpdate() {
     
            if (sideIsSet == false) {
                targetIsOnSide = Dot();
            }

            if (changeToAttackPosition == true) {
               NewAttackRotation();
            }

            if (conditionsAreNotMet == false) {
                return TaskStatus.Running;
            }

            else 
                return TaskStatus.Failure;

        }

        private void NewAttackRotation() {
            ToggleNavMeshUpdate(false);
            // Rotates transform.root, so the whole hierarchy turns, not just the object holding
            // the task.
            transform.root.rotation = RotateTowards(Target.Value.transform);
        }

      

        private Quaternion RotateTowards(Transform target) {

            Vector3 attackPos;   

          // The side chosen on the first call is kept: targetIsOnSide is only taken while sideIsSet is false.
          if (targetIsOnSide > 0) {
           attackPos = target.right;
          }

          else {
           attackPos = -target.right;
          }

           sideIsSet = true;

           // The y component is dropped so the turn stays level.
           Quaternion targetRotation = Quaternion.LookRotation(new Vector3(attackPos.x, 0, attackPos.z));
           // The slerp factor is deltaTime times rotationSpeed: at 60 frames a second and speed 1,
           // each tick closes about 1/60 of the remaining angle, an easing that slows as it nears
           // the goal.
           return Quaternion.Slerp(transform.root.rotation, targetRotation, Time.deltaTime * rotationSpeed.Value);

        }

    

        private void FleePosition() {

            ToggleNavMeshUpdate(true);

            if (sideIsSet == false) {
                Vector3 fleePosition = transform.position + -transform.forward * 50;
                SetDestination(fleePosition);
                sideIsSet = true;
            }
        }

        void ToggleNavMeshUpdate(bool on) {
            if (on == true) {
                navMeshAgent.updateRotation = true;
            }
           
            else {
                navMeshAgent.updateRotation = false;
            }
          
        }

        float TargetDistance() {
            return Vector3.SqrMagnitude(transform.position - Target.Value.transform.position);
        }

        /// <summary>
        /// Dot of the target's right axis with the direction from agent to target. It is positive
        /// when the agent is on the target's left, which makes RotateTowards face along
        /// target.right.
        /// </summary>
        float Dot() {
            Vector3 toOther = Target.Value.transform.position;
            Vector3 target = Target.Value.transform.TransformDirection(Vector3.right);
            Vector3 Dir = toOther - transform.position;
            return Vector3.Dot(target, Dir);

        }

        /// <summary>
        /// Hands rotation back to the nav agent.
        /// </summary>
        public override void OnReset() {
             base.OnReset();
             ToggleNavMeshUpdate(true);
        }
    }
}
