using UnityEngine;
using UnityEngine.AI;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=9")]
    [TaskDescription("Wander using the Unity NavMesh.")]
    [TaskCategory("Movement")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WanderIcon.png")]
    public class WanderArea : NavMeshMovement
    {
        [Tooltip("Minimum distance ahead of the current position to look ahead for a destination")]
        public SharedFloat minWanderDistance = 20;
        [Tooltip("Maximum distance ahead of the current position to look ahead for a destination")]
        public SharedFloat maxWanderDistance = 20;
        [Tooltip("The amount that the agent rotates direction")]
        public SharedFloat wanderRate = 2;
        [Tooltip("The minimum length of time that the agent should pause at each destination")]
        public SharedFloat minPauseDuration = 0;
        [Tooltip("The maximum length of time that the agent should pause at each destination (zero to disable)")]
        public SharedFloat maxPauseDuration = 0;
        [Tooltip("The maximum number of retries per tick (set higher if using a slow tick time)")]
        public SharedInt targetRetries = 1;
        [Tooltip("Minimum distance ahead of the current position to look ahead for a destination")]
        public SharedBool stayInRangeOfStartPosition;

        /// <summary>
        /// destinationReachTime is -1 while moving and holds the arrival time while the agent
        /// pauses.
        /// </summary>
        private float pauseTime;
        private float destinationReachTime;

        private Vector3 startposition; 

        // The agent has begun a new behavior. 
        public override void OnStart()
        {
            base.OnStart();
            startposition = transform.position;
            destinationReachTime = -1;
            TrySetTarget();
        }

        // Called every frame while the task is active.
        public override TaskStatus OnUpdate()
        {
            // With maxPauseDuration at zero, a new destination is tried on every tick that the
            // agent is at its goal.
            if (HasArrived())
            {
                // if a max pause time is specified then the task should wait before trying to set the new destination
                if (maxPauseDuration.Value > 0)
                {
                    // initialize the destination reach time
                    if (destinationReachTime == -1)
                    {
                        destinationReachTime = Time.time;
                        // The pause length is chosen once per arrival, between the minimum and
                        // maximum durations.
                        pauseTime = Random.Range(minPauseDuration.Value, maxPauseDuration.Value);
                    }

                    // The reach time is cleared only when a new target succeeds, so failed
                    // attempts keep retrying without restarting the pause.
                    if (destinationReachTime + pauseTime <= Time.time)
                    {
                        // set the new destination
                        if (TrySetTarget())
                        {
                            // a new destination has been set successfully
                            destinationReachTime = -1;
                        }
                    }
                }
                else
                {
                    TrySetTarget();
                }
            }
            return TaskStatus.Running;
        }

      

        // Tries to set the destination by randomly rotating the velocity vector around the Y axis. Returns true if a valid destination was found.
        private bool TrySetTarget()
        {
            Vector3 targetVelocity = transform.forward;
            // find a valic wander position by trying a set number of times
            var posFound = false;
            var retryCount = targetRetries.Value;
            var targetPos = transform.position;

            while (!posFound && retryCount > 0) // while target position has not found, and we can retry
            {
                // rotate the target velocity around the Y axis between the specified rate
                targetVelocity += UnityEngine.Random.insideUnitSphere * wanderRate.Value;

                if(!stayInRangeOfStartPosition.Value) //if stayInRangeOfStartPosition is false
                {
                    // The position should be the normalized forward of the new target velocity
                    targetPos = transform.position + targetVelocity.normalized * UnityEngine.Random.Range(minWanderDistance.Value, maxWanderDistance.Value);
                 
                }

                else {
                    // Measuring from the start position keeps wandering within maxWanderDistance
                    // of where the task began.
                    targetPos = startposition + targetVelocity.normalized * UnityEngine.Random.Range(minWanderDistance.Value, maxWanderDistance.Value);
                }

                // The height is forced to zero before sampling the NavMesh, so targets are looked
                // for at sea level.
                targetPos = new Vector3(targetPos.x, 0, targetPos.z);

                // Only Sample the position to see if a valid destination can be found using the NavMesh
                posFound = SamplePosition(targetPos);

                // try again if needed
                retryCount--;
            }
            if (posFound) // a valid position has been found so use the NavMesh to find the destination
            {
                SetDestination(targetPos);
            }
            // Returns false once targetRetries attempts fail, leaving the previous destination in
            // place.
            return posFound;
        }

        public override void OnReset()
        {
            minWanderDistance = 20;
            maxWanderDistance = 20;
            wanderRate = 2;
            minPauseDuration = 0;
            maxPauseDuration = 0;
            targetRetries = 1;
        }
    }
}
