/*
 * Behaviour tree movement task that drives a NavMesh agent toward a point predicted ahead of the
 * target and re-issues that destination on every update. OnStart computes the point once through
 * SetDestinationPoints and starts a timer. OnUpdate returns Running until the timer sets
 * stopRunning after StopRunningAfter seconds, then returns Failure. timerRun tags each start so
 * that a timer left from an earlier run cannot end a later one.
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
    public class AttackForward : NavMeshMovement
    {
        public SharedGameObject Target;
        public SharedGameObject Self;
        public SharedFloat StopRunningAfter;

        public bool stopRunning=false;
        private int timerRun;
        public bool speedModifier = false;
		
		private Vector3 destination;
		private Vector3 enemyPos;
		private bool destinationSet;

		private Transform targetTransform;

        public override void OnAwake()
        {
            base.OnAwake();
        }

        public override void OnStart()
        {
            base.OnStart();
            stopRunning = false;
            destinationSet = false;
            
            SetDestinationPoints();

            timerRun++;
            StartCoroutine(Timer());
        }
		
		public override TaskStatus OnUpdate ()
		{
           
			if (destinationSet) {
					
				UpdateDestination ();
			}
            if (!stopRunning) {

                return TaskStatus.Running;
            }
            else
                return TaskStatus.Failure;
		}
		
		public void SetDestinationPoints(){
			// Target must hold a GameObject when the task starts, because it is dereferenced here
			// without a check.
			targetTransform = Target.Value.transform;
			
			Vector3 targetPos = targetTransform.position;
			float distance = Vector3.Distance(transform.position, targetPos);
			Vector3 targetRight = targetTransform.TransformDirection(Vector3.right).normalized;
			Vector3 directionToTarget = targetPos - transform.position;

			float forwardtAmount = 100;
			float distanceFactor = distance/2;
			
			
			float dot = Mathf.Sign(Vector3.Dot(targetRight, directionToTarget));
			if (dot > 0) {
				enemyPos = new Vector3(distanceFactor, 0, forwardtAmount);
			} 
			if (dot < 0) {
				enemyPos = new Vector3(-distanceFactor, 0, forwardtAmount);
			}
			
			// The velocity comes from the Rigidbody on the target's root object, so that root
			// needs one; 5f and false are passed to PredictedLocation as they stand.
			enemyPos = global::MovementMath.PredictedLocation(targetTransform,
			                                          targetTransform.root.gameObject.GetComponent<Rigidbody>().velocity,
			                                          5f,
			                                          false);
			
			destinationSet = true;
			
		}

        public void UpdateDestination()
        {
           
                // enemyPos is converted from the target's local space to world space on every
                // call, so the destination follows the target's current position and rotation.
                destination = targetTransform.TransformPoint(enemyPos);
              
            
            
                SetDestination(destination);
            
            
        }
		
        IEnumerator Timer()
        {
                // The run number is captured at start. If OnStart runs again before the wait ends,
                // timerRun has changed and this timer leaves stopRunning alone.
                int run = timerRun;

                yield return new WaitForSeconds(StopRunningAfter.Value);
                
                if (run == timerRun)
                    stopRunning = true;
        }
    }
}
