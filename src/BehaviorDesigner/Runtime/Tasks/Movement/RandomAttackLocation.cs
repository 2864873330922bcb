/*
 * NavMesh task that circles an agent around its target, steering to random points up to 100 units
 * out from the target on each axis. The points are stored in the target's local space, so they
 * follow the target as it moves and turns. The quadrant normally matches the side of the target
 * the agent is on, re-measured by a coroutine about every two seconds. Once the agent is within
 * ToCloseToTarget, a quadrant is drawn at random instead. The task reports Running until
 * TimeToAttack seconds after OnStart, then Failure.
 */
namespace BehaviorDesigner.Runtime.Tasks.Movement {
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;

    [TaskDescription("Flanks the target from the left and right, without other agents")]
    [TaskCategory("Action")]
    [TaskIcon("Assets/Behavior Designer Tactical/Editor/Icons/{SkinColor}FlankIcon.png")]

    public class RandomAttackLocation : NavMeshMovement {
        public SharedGameObject Target;
        public SharedFloat MoveDistance = 20f;
        public SharedFloat ToCloseToTarget = 12.5f;
        public SharedBool SetFloatToSqr;
        public SharedFloat TimeToAttack = 10f;
        List<Vector3> destinationOffset = new List<Vector3>();
        bool chooseSide = true;

        //vector 3 for the start position of the attack position and the curren target location
        Vector3 targetPosition;
        Vector3 lastTargetPosition;
        /// <summary>
        /// Offset from the target in its local space; UpdateRandomPosition converts it to world
        /// space every tick.
        /// </summary>
        Vector3 targetPositionLocal = Vector3.zero;
        Vector3 destination = Vector3.zero;
        /// <summary>
        /// Squared distance, compared directly with MoveDistance and ToCloseToTarget.
        /// </summary>
        float distance;

        //bool for checking if the object is on the right side of the target
        bool ObjectIsRight;
        bool ObjectIsForward;
        bool LocationIsSet;
        bool isMoving;
        bool attackSideRunning;
        bool attackIsOver;
        /// <summary>
        /// Generation counter: each OnStart bumps it, so a timer left over from an earlier run sees
        /// a different value and does not end the current run.
        /// </summary>
        int timerRun;

        public override void OnAwake() {
            base.OnAwake();
            // Squaring lets the thresholds be entered as plain distances: ToCloseToTarget 12.5
            // becomes 156.25, matching a squared distance of 12.5 units. Without the flag the
            // values are used as squared distances already.
            if (SetFloatToSqr.Value) {
                MoveDistance.Value = MoveDistance.Value * MoveDistance.Value;
                ToCloseToTarget.Value = ToCloseToTarget.Value * ToCloseToTarget.Value;
            }
        }

        public override void OnStart() {
            base.OnStart();
            attackIsOver = false;
            timerRun++;
            StartCoroutine(AttackTimer());
            if (Target.Value != null) {
                targetPosition = Target.Value.transform.position;
                SetDestinationPoints(false);

            }
        }

        public override TaskStatus OnUpdate() {

            if (LocationIsSet == false && Target.Value != null) {
                targetPosition = Target.Value.transform.position;
                SetDestinationPoints(false);
            }

            else if (Target.Value != null) {
                IsTargetToClose();
            }

            if (LocationIsSet) {
                UpdateRandomPosition();
            }

            // The two flags keep only one AttackSide coroutine alive at a time.
            if (chooseSide == true && attackSideRunning == false) {
                StartCoroutine(AttackSide());
            }

            if (distance < MoveDistance.Value) {
                isMoving = false;
                chooseSide = true;
            }

            // This returns Running until AttackTimer sets attackIsOver, TimeToAttack after the start.
            if (attackIsOver == false) {
                return TaskStatus.Running;
            }
    
            return TaskStatus.Failure;
        }

        IEnumerator AttackSide() {

            attackSideRunning = true;
            chooseSide = false;

            yield return new WaitForSeconds(2.0f);

            Vector3 right = Target.Value.transform.TransformDirection(Vector3.right);
            Vector3 forward = Target.Value.transform.TransformDirection(Vector3.forward);
            Vector3 toOther = transform.position - targetPosition;

            float DotRight = Vector3.Dot(right, toOther);
            float DotForward = Vector3.Dot(forward, toOther);

            // A dead zone of 0.1 either side of zero leaves the previous flag unchanged, so an
            // agent almost in line with the target does not flip sides. toOther is measured from
            // the stored targetPosition, while the axes come from the target's live transform.
            if (DotRight > 0) {
                if (DotRight > 0.1f) {
                    ObjectIsRight = true;
                }
            }

            else if (DotRight < -0.1f) {
                ObjectIsRight = false;
            }

            if (DotForward > 0) {
                if (DotForward > 0.1f) {
                    ObjectIsForward = true;
                }
            }

            else if (DotForward < -0.1f) {
                ObjectIsForward = false;
            }

            chooseSide = true;
            attackSideRunning = false;
        }

        public void SetDestinationPoints(bool random) {

            destination = Vector3.zero;
            targetPositionLocal = Vector3.zero;
            // Integer Random.Range excludes its maximum, so offsets are whole numbers from 0 to 99
            // or from -100 to -1 on each axis.
            float zeroToOneHundred = Random.Range(0, 100);
            float minuschZeroToOneHundred = Random.Range(-100, 0);
            float zeroToOneHundredTwo = Random.Range(0, 100);
            float minuschZeroToOneHundredTwo = Random.Range(-100, 0);

            // Before AttackSide has run, both flags are false, so the first point lies to the
            // target's left and rear; otherwise the flags persist from earlier runs.
            if (random == false) {
                if (ObjectIsRight) {
                    targetPositionLocal.x += zeroToOneHundred;
                }

                else {
                    targetPositionLocal.x += minuschZeroToOneHundred;
                }

                if (ObjectIsForward) {
                    targetPositionLocal.z += zeroToOneHundredTwo;
                }

                else {
                    targetPositionLocal.z += minuschZeroToOneHundredTwo;
                }
            }

            else {
                  float x = UnityEngine.Random.value;
                  float y = UnityEngine.Random.value;

                  if (x > 0.5f) {
                   targetPositionLocal.x += zeroToOneHundred;
                   }

                   else {
                   targetPositionLocal.x += minuschZeroToOneHundred;
                   }

                   if (y > 0.5f) {
                   targetPositionLocal.z += zeroToOneHundredTwo;
                   }

                  else {
                   targetPositionLocal.z += minuschZeroToOneHundredTwo;
                  }
                }

            isMoving = true;
            LocationIsSet = true;
        }

        void UpdateRandomPosition() {
            // targetPosition is captured in OnStart, or on a tick that finds no location set, so
            // distance is measured to that stored point, not the target's live position.
            distance = Vector3.SqrMagnitude(transform.position - targetPosition);
            destination = Target.Value.transform.TransformPoint(targetPositionLocal);
            SetDestination(destination);
        }

        void IsTargetToClose() {
            // Runs every tick while the agent is still close, so a new random point is drawn each
            // tick until the agent leaves the radius.
            if (distance < ToCloseToTarget.Value) {
                SetDestinationPoints(true);
            }
        }

        IEnumerator AttackTimer () {
            int run = timerRun;
            yield return new WaitForSeconds(TimeToAttack.Value);
            if (run == timerRun)
                attackIsOver = true;
        }

        public override void OnReset() {
            base.OnReset();
        }

    }
}
