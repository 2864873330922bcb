/*
 * Moves a NavMesh agent to a point beside its target and keeps choosing which side to flank. On
 * each update with a target, SetDestinationPoints recomputes the squared distance and a side point
 * in the target's frame, and IsTargetOnSide watches for the target lying nearly straight ahead or
 * behind. AttackSide coroutines set followTargetSide, and SingleFlank moves the agent sideways
 * once no target is left. The task fails when its optional timer ends or the target is judged not
 * moving, and otherwise stays Running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    [TaskCategory("Action")]
    [TaskDescription("Flanks the target from the left and right, without other agents")]
    [TaskIcon("Assets/Behavior Designer Tactical/Editor/Icons/{SkinColor}FlankIcon.png")]
    public class FlankSides : NavMeshMovement
    {
        public SharedGameObject Target;
        public SharedFloat MoveDistance=20f;
        private Vector3 targetPosition;
        private Vector3 lastTargetPosition;
        private Vector3 destination;
        private bool chooseSide = true;
        public SharedFloat HasMovedMinimalDistanceOf = 12.5f;
        private bool isMoving = true;
        /// <summary>
        /// Squared distance to targetPosition, set in SetDestinationPoints.
        /// </summary>
        private float distance;

        private int followTargetSide;

        public SharedBool UseTimer = true;
        public SharedFloat TimerTime=10;

        public SharedBool SetFloatToSqr;
       

        private List<Vector3> destinationOffset = new List<Vector3>();
        private bool flank = false;
        private bool checkIfTargetIsMoving;
        private bool targetIsNotMoving;
        private bool sideIsSet;
        private bool targetIsNotOnSide;
        private bool attackSideRunning;
        private bool forceStop;
        private int timerRun;
        public override void OnAwake()
        {
            base.OnAwake();
            // Squaring once here lets these values match the squared lengths they are compared
            // with: 20 becomes 400, which still means 20 units.
            if (SetFloatToSqr.Value) {
                MoveDistance.Value = MoveDistance.Value * MoveDistance.Value;
                HasMovedMinimalDistanceOf.Value = HasMovedMinimalDistanceOf.Value * HasMovedMinimalDistanceOf.Value;
            }
           
        }

        // Flank the target on either the left or right side
        public override void OnStart()
        {
            base.OnStart();
            // Only these flags are reset per run; isMoving, flank, followTargetSide and
            // targetIsNotOnSide keep whatever the last run left.
            chooseSide= true;
            checkIfTargetIsMoving = false;
            targetIsNotMoving = false;
            forceStop = false;
            
            // When UseTimer is set, the timeout runs even when there is no target.
            if (UseTimer.Value)
            {
                // Bumping timerRun makes a Timer left from an earlier run see a different number,
                // so it leaves forceStop alone.
                timerRun++;
                StartCoroutine(Timer());
            }
            if (Target.Value != null)
            {
                SetDestinationPoints();

            }
            
        }

        // Flank the target on either the left or right side
        public override TaskStatus OnUpdate()
        {
            if (Target.Value != null) {
                // targetPosition changes only here, so AttackSide keeps using the last seen
                // position once the target is gone.
                targetPosition = Target.Value.transform.position;
                 SetDestinationPoints();
                 IsTargetOnSide();
                
            }
            
            // attackSideRunning limits this to one AttackSide at a time, and AttackSide also
            // clears chooseSide while it waits.
            if (chooseSide && !attackSideRunning)
            {
                StartCoroutine(AttackSide());
            }
            // While a target exists, SetDestinationPoints has just set isMoving. SingleFlank
            // therefore runs only on updates without a target, after the check below has cleared
            // isMoving.
            if (!isMoving)
            {
                SingleFlank();
            }
            // distance is squared here. Reaching MoveDistance clears flank and re-enables side
            // choice, so the next flank starts fresh.
            if (distance <= MoveDistance.Value)
            {
                isMoving = false;
                flank = false;
                chooseSide = true;
            }
            
            if (forceStop) { 
                
                return TaskStatus.Failure;
            }
            if (!targetIsNotMoving)
            {
                return TaskStatus.Running;
            }
            else
                return TaskStatus.Failure;
        }

        void IsTargetMoving() {
            if(!checkIfTargetIsMoving)
            {
                StartCoroutine(TargetTravelDistance());
        
            
                checkIfTargetIsMoving = true;
            }
            
            
        }

        void IsTargetOnSide() {
          
            Vector3 selfForward = transform.TransformDirection(Vector3.forward).normalized;
            Vector3 directionToTarget = (targetPosition - transform.position).normalized;
            float dot = Vector3.Dot(selfForward, directionToTarget);
            
            // Both vectors are unit length, so dot is the cosine of the angle between them. Beyond
            // 0.85 either way, about 32 degrees from straight ahead or behind, the target counts
            // as not on the side.
            if (dot < -0.85f || dot > 0.85f)
            {
                // A new 8 second check starts on each such update. Any one that ends while the
                // target is still not on the side fails the task through targetIsNotMoving.
                StartCoroutine(IsTargetMovingTimer());
                targetIsNotOnSide = true;

            }
            else 
            {
                if (targetIsNotOnSide)
                {
                    targetIsNotOnSide = false;
                }
            }
        }

       

        IEnumerator IsTargetMovingTimer()
        {

            yield return new WaitForSeconds(8f);
            if (targetIsNotOnSide)
            {
               
                    targetIsNotMoving = true;
               
            }
            
           
                
        }

        IEnumerator Timer(){
            int run = timerRun;

            yield return new WaitForSeconds(TimerTime.Value);
            if (run == timerRun)
                forceStop = true;
        }

        IEnumerator TargetTravelDistance() {
           
            lastTargetPosition = targetPosition;

            yield return new WaitForSeconds(1f);

            // The squared movement over one second is compared with the stored value. With
            // SetFloatToSqr, 12.5 becomes 156.25 and so still means 12.5 units.
            if (Vector3.SqrMagnitude(lastTargetPosition - targetPosition) > HasMovedMinimalDistanceOf.Value)
            {
                checkIfTargetIsMoving = false;
            }
            else {
                targetIsNotMoving = true;
                checkIfTargetIsMoving = false;
            }
            
            
        
        }

       
        IEnumerator AttackSide() {
            attackSideRunning = true;
            chooseSide = false;
            yield return new WaitForSeconds(2f);
            if (Target != null && Target.Value != null)
            {
                Vector3 targetRight = Target.Value.transform.TransformDirection(Vector3.right).normalized;
                Vector3 directionToTarget = (targetPosition - transform.position).normalized;
                // A positive dot means the line from agent to target runs along the target's
                // right, so the agent is on the target's left. Values within 0.1 of zero leave
                // followTargetSide unchanged.
                float dot = Vector3.Dot(targetRight, directionToTarget);
                if (dot > 0)
                {
                    if (dot > 0.1f)
                    {
                        followTargetSide = 1;
                    }
                }
                if (dot < 0)
                {
                    if (dot < -0.1f)
                    {
                        followTargetSide = 0;
                    }

                }
            }
            chooseSide = true;
            attackSideRunning = false;
        }

        public void SingleFlank()
        {
            // t is local, so the stored-point branch below can run only in the same call that
            // first sets flank; there it replaces the sideways move with that side's stored point.
            float t = 0;
            if (!flank)
            {
                if (followTargetSide == 0)
                {
                    // Side 0 steps 50 units to the agent's own right, and side 1 steps 50 units to
                    // its left.
                    destination = transform.position + transform.right * 50;
                }
                else
                {
                    destination = transform.position + -transform.right * 50;
                }

                SetDestination(destination);
                isMoving = true;
                flank = true;
                t = Time.time + 3f;
            }
            
            // The count check keeps the index valid while destinationOffset is still empty, before
            // any call to SetDestinationPoints.
            if (t > Time.time && followTargetSide < destinationOffset.Count) {
                 destination = destinationOffset[followTargetSide];
                 SetDestination(destination);
                isMoving = true;

                chooseSide =true;
            }

        }

       public void SetDestinationPoints() {
            
           
                distance = Vector3.SqrMagnitude(transform.position - targetPosition);

                Vector3 Point1 = new Vector3(-100, 0, 25);
                Vector3 Point2 = new Vector3(100, 0, 25);
                // World flank points per side (0 left, 1 right), kept for SingleFlank once the target is gone.
                destinationOffset = new List<Vector3> { Target.Value.transform.TransformPoint(Point1), Target.Value.transform.TransformPoint(Point2) };
                // targetRight holds the target's forward axis here, so a positive dot means the
                // agent is behind the target.
                Vector3 targetRight = Target.Value.transform.TransformDirection(Vector3.forward).normalized;
                Vector3 directionToTarget = (targetPosition - transform.position).normalized;
                float dot = Vector3.Dot(targetRight, directionToTarget);
                // Side 1 with the agent behind aims at (100,0,25), 100 along the target's right
                // and 25 along its forward; otherwise it aims at (-100,0,-25), left and behind.
                // Side 0 swaps the two points.
                if (followTargetSide == 1)
                {
                    if (dot > 0f)
                    {
                        destination = (new Vector3(100, 0, 25));
                    }
                    else { destination = (new Vector3(-100, 0, -25)); }
                }
                if (followTargetSide == 0)
                {
                    if (dot > 0f)
                    {
                        destination = (new Vector3(-100, 0, -25));
                    }
                    else
                    {
                        destination = (new Vector3(100, 0, 25));
                    }

                }
                // The chosen point is local to the target and becomes a world position here.
                destination = Target.Value.transform.TransformPoint(destination);
            
                SetDestination(destination);
                isMoving = true;
            

            
        }
        public override void OnReset()
        {
            base.OnReset();
        }
    }
}
