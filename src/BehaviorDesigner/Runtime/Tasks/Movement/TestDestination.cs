/*
 * NavMesh task that, every five seconds, sends the agent to a point 500 units ahead of its target
 * along the target's forward axis, logging positions as it goes. Each tick, once a path exists and
 * the agent has arrived, it sets the speed to zero. It always returns Running.
 */
namespace BehaviorDesigner.Runtime.Tasks.Movement {
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;

    [TaskDescription("Flanks the target from the left and right, without other agents")]
    [TaskCategory("Action")]
    [TaskIcon("Assets/Behavior Designer Tactical/Editor/Icons/{SkinColor}FlankIcon.png")]

    public class TestDestination : NavMeshMovement {

        public override void OnStart() {
            base.OnStart();
            // The first destination is set only after the first five-second wait.
            StartCoroutine(SetSetDestination(5, 5));
        }

        public override TaskStatus OnUpdate() {

            if (HasPath() && HasArrived()) {
                SetSpeed(0, false);
            }

            return TaskStatus.Running;
        }

        private IEnumerator SetSetDestination(float _predict, float _seconds) {

            bool yes = true;

            while (yes) {
                yield return new WaitForSeconds(_seconds);
                Vector3 destination = GoInFront();
                SetDestination(destination);
                Debug.Log("Transform: " + target.Value.transform.root.transform.position);
            }

        }

        public Vector3 GoInFront() {
            Transform t = target.Value.transform;
            Vector3 enemyPos;
            Vector3 targetPos = target.Value.transform.position;
            float distance = Vector3.Distance(transform.position, targetPos);
            Vector3 direction = t.TransformDirection(Vector3.right);
            float multiplier = 1 * 500;
            // Local point (0, 0, 500) in the target's space, turned into a world point by
            // TransformPoint, so it moves with the target's heading.
            enemyPos = new Vector3(0, 0, multiplier);

            Vector3 frontPosition = t.TransformPoint(enemyPos);
            Debug.Log("EnemyPos: " + enemyPos);
            Debug.Log("Derp: "  + frontPosition);
            return frontPosition;
        }

    }
}
