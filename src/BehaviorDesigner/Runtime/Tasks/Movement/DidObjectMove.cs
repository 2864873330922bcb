/*
 * A condition that succeeds when a target has moved a distance inside a band yet has then settled.
 * Each update measures the squared distance of the target from a reference point, and a coroutine
 * resets that point to the target's current position, waits 1.5 seconds, then marks the target as
 * standing still when the last measured distance is within MoveRadius. Success needs both the band
 * check, between MinimalDistance and WithinDistance exclusive, and the standing-still flag.
 */
using System.Collections;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{

    [TaskCategory("Movement")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}CanSeeObjectIcon.png")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=11")]
    public class DidObjectMove : Conditional
    {

        public SharedGameObject TargetObject;
        public SharedFloat MoveRadius = 5f;
        
        public SharedBool SetFloatsToSqr;
        public SharedFloat WithinDistance = 45;
        public SharedFloat MinimalDistance = 15;
        

        private Vector3 lastTargetLocation;
        private float radius;
        private bool pauzeDistance;
        private bool isStandingStill;
        private float distance;
        private float backupDistance;
        private bool inRange;


        public override void OnAwake()
        {
            base.OnAwake();
            //Get number(distance) as SqrMagnitude to see if a target has moved while ending.
            if (SetFloatsToSqr.Value)
            {
                // The measured distance is a squared magnitude, so without this flag the
                // thresholds are compared against squared values; with it, MoveRadius 5 becomes
                // 25. The squares are written back into the shared variables themselves.
                MoveRadius.Value = MoveRadius.Value * MoveRadius.Value;
                WithinDistance.Value = WithinDistance.Value * WithinDistance.Value;
                MinimalDistance.Value = MinimalDistance.Value * MinimalDistance.Value;
            }
           
            
        }

        // initiate variables.
        public override void OnStart()
        {
            base.OnStart();
            if (TargetObject != null)
            {
                lastTargetLocation = TargetObject.Value.transform.position;
            }
          
            radius = MoveRadius.Value;
        }

        public override TaskStatus OnUpdate()
        {
            
            //used distance as SqrMagnitude to remove large computation times.
            backupDistance = Vector3.SqrMagnitude(TargetObject.Value.transform.position - lastTargetLocation);
            // Changes with a squared distance of 0.5 or less count as no movement.
            if (backupDistance > 0.5f || backupDistance < (-0.5f))
            {
                distance = backupDistance;
            }
            else
            {
                distance = 0f;
            }

            // With squared thresholds 225 and 2025, a move of 20 units (400) is in range, while 10
            // units (100) is not.
            if (distance > MinimalDistance.Value && distance < WithinDistance.Value)
            {
                inRange = true;
            }
            else
            {
                inRange = false;
            }
            if(!pauzeDistance)
            {
                pauzeDistance = true;
                // pauzeDistance lets only one StaysOnPosition coroutine run at a time.
                StartCoroutine(StaysOnPosition());
            }
            if(inRange && isStandingStill)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }

        
        IEnumerator StaysOnPosition()
        {
            // Resetting the reference point here means later updates measure movement since this
            // sample.
            lastTargetLocation = TargetObject.Value.transform.position;
            yield return new WaitForSeconds(1.5f);
            pauzeDistance = false;
            if(distance > radius)
            {
                isStandingStill = false;
            }
            else
            {
                isStandingStill = true;
            }
        }
      
    }
}
