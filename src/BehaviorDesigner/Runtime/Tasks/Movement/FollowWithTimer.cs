using UnityEngine;
using System.Collections;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    /// <summary>
    /// Follow the specified target using the Unity NavMesh for a limited time.
    /// </summary>
    [TaskDescription("Follows the specified target using the Unity NavMesh.")]
    [TaskCategory("Movement")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=23")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
    public class FollowWithTimer : NavMeshMovement
    {
        [Tooltip("The GameObject that the agent is following")]
        public SharedGameObject target;
        [Tooltip("Start moving towards the target if the target is further than the specified distance")]
        public SharedFloat moveDistance = 2f;

        public SharedFloat TimeToFollow = 10f;
        public SharedFloat stopDistance;

        private Vector3 lastTargetPosition;
        private bool hasMoved;
        private bool timeUp;
        private int timerRun;

        // Start following the target and start the timer.
        public override void OnStart()
        {
            base.OnStart();
            // The target's position should be different than the last target's position so it moves to the target.
            if (target.Value != null)
            {
                // The reference is offset by moveDistance + 1 on each axis, so the first update
                // always sees a large enough move and sets a destination. With 2 the offset is
                // (3,3,3), about 5.2 units.
                lastTargetPosition = target.Value.transform.position + Vector3.one * (moveDistance.Value + 1f);
            }
            hasMoved = false;
            timeUp = false;
            timerRun++;
            StartCoroutine(Timer());
        }

        // Follow the target. Return failure once the time is up.
        // Return running while the time is not up yet
        public override TaskStatus OnUpdate()
        {
            if (target != null && target.Value != null)
            {
                var targetPosition = target.Value.transform.position;
                // A new destination is sent only after the target drifts moveDistance from the
                // last position sent.
                if ((targetPosition - lastTargetPosition).magnitude >= moveDistance.Value) {
                    SetDestination(targetPosition);
                    lastTargetPosition = targetPosition;
                    hasMoved = true;
                }
                else if(hasMoved)
                {
                    // Distances are never negative, so with stopDistance at 0 the ship never stops
                    // early.
                    if((targetPosition - transform.position).magnitude < stopDistance.Value)
                    {
                        Stop();
                        hasMoved = false;
                        lastTargetPosition = targetPosition;
                    }
                }
            }
            else if (Application.isEditor) { 
                Debug.LogError(transform.root.name +" Target is null");
            }
			// The task fails once TimeToFollow seconds have passed, whether or not the target was
			// reached.
			if (timeUp)
            {
                return TaskStatus.Failure;
            }
            else
            {
                return TaskStatus.Running;
            }
            
        }

        private IEnumerator Timer()
        {
            int run = timerRun;
            yield return new WaitForSeconds(TimeToFollow.Value);
            if (run == timerRun)
            {
                timeUp = true;
            }
        }

        // Reset the public variables
        public override void OnReset()
        {
            base.OnReset();
            target = null;
            moveDistance = 2f;
        }
    }
}
