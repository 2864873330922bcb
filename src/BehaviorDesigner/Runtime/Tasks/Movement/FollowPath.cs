/*
 * Drives a NavMesh agent through a list of waypoint GameObjects in order. OnStart aims the agent
 * at the first entry. Each OnUpdate checks the agent's distance to the current waypoint. Within
 * 150 units it advances the index and sets the next waypoint as the destination; otherwise it
 * re-issues the current waypoint's position, so a moving waypoint is still tracked. The task
 * reports Running on every update and never completes on its own.
 */
using UnityEngine;
using System;
using System.Collections.Generic;using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    [TaskDescription("Follows the specified target using the Unity NavMesh.")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=23")]
    [TaskCategory("Movement")]
    public class FollowPath : NavMeshMovement
    {
        [Tooltip("The GameObject that the agent is following")]
        public SharedGameObjectList WayPoints;
        public SharedFloat stopDistance;
        private Vector3 lastTargetPosition;
        private bool hasMoved;
        [Tooltip("Start moving towards the target if the target is further than the specified distance")]
        public SharedFloat moveDistance = 2;
        private GameObject currentWayPoint;
        /// <summary>
        /// Index into WayPoints; it can run past the last entry once the final waypoint has been
        /// reached.
        /// </summary>
        private int currentPoint;

        public override void OnStart()
        {
            base.OnStart();
            // The first list entry is the starting destination.
            currentPoint = 0;
            if (WayPoints.Value[0] != null)
            {
                currentWayPoint = WayPoints.Value[0];
                SetDestination(currentWayPoint.transform.position);
            }
            hasMoved = false;
        }

        public override TaskStatus OnUpdate()
        {
            if (currentWayPoint != null)
            {
                Vector3 targetPosition = currentWayPoint.transform.position;
                float dist = (targetPosition - gameObject.transform.position).magnitude;
                // The index advances on the first update inside this range, so the agent may turn
                // toward the next waypoint well before it touches the current one.
                if (dist <= 150)
                {
                    currentPoint += 1;
                    // After the last waypoint, currentWayPoint stays on it and no further
                    // destination is set while within range.
                    if (currentPoint < WayPoints.Value.Count)
                    {
                        if (WayPoints.Value != null)
                        {
                            // A null entry leaves currentWayPoint on the previous waypoint. While
                            // the agent is still within range, the next update moves the index
                            // past that entry.
                            if (WayPoints.Value[currentPoint] != null)
                            {
                                currentWayPoint = WayPoints.Value[currentPoint];
                                SetDestination(currentWayPoint.transform.position);
                            }
                        }
                    }
                }
                else
                {
                    // Clamps an index that ran past the end back to the last entry; for example,
                    // with 3 waypoints an index of 3 becomes 2.
                    currentPoint = Mathf.Min(currentPoint, WayPoints.Value.Count - 1);
                    currentWayPoint = WayPoints.Value[currentPoint];
                    SetDestination(currentWayPoint.transform.position);
                }
            }

            return TaskStatus.Running;
        }

        public override void OnReset()
        {
            base.OnReset();
            currentWayPoint = null;
            moveDistance = 2;
        }
    }

}
