using UnityEngine;
using System.Collections;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    /// <summary>
    /// Move the GameObject around a target on a circle.
    /// </summary>
    [TaskDescription("Tries to circle around the target.")]
    [TaskCategory("Movement")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=23")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
    public class CircleAttack : NavMeshMovement
    {
        [Tooltip("The GameObject that the agent is following")]
        public SharedGameObject target;
        [Tooltip("the size of the circle that the ai will follow")]
        public SharedFloat CircleRadiusMin = 30;
        public SharedFloat CircleRadiusMax = 60;
        public SharedFloat CircleRadius;
        [Tooltip("the ai always keep circling")]
        public SharedBool KeepCircling;
        [Tooltip("the ai moves to the next point on interval")]
        public SharedBool CircleOnInterval;
        [Tooltip("the ai moves somewhere on the circle after taking damage")]
        public SharedBool NewPositionOnDamage;
        public SharedFloat Interval = 5;
        private Vector3 firingPosition;
        private Vector3 lastCirclePosition;
        private bool hasMoved;
        private float angle;
        private int moveToSide;
        private int timesAnglesChanged;
        private int changeSideOn;
        private bool startAngle = true;
        private Vector3 lastTargetPosition;
        private Health objectHealth;
        private float lastHealth;
        private Coroutine resetRoutine;

        // Pick a circle size and move to the closest point on the circle.
        public override void OnStart()
        {
            base.OnStart();
            hasMoved = false;
            // With neither mode set, nothing would ever pick a new point after arriving, so
            // KeepCircling is forced on. This writes the shared variable, so the change outlasts
            // this task.
            if (!KeepCircling.Value && !CircleOnInterval.Value)
            {
                KeepCircling.Value = true;

                Debug.Log("Behavoir CircleAttack: no circling method has been chosen, now set to KeepCircling");
            }
            // Random.Range with ints excludes the upper bound, so the side is 0 or 1. Angle starts
            // at the same 0 or 1, which are the same point on the circle (0° and 360°).
            moveToSide = Random.Range(0, 2);
            angle = moveToSide;
            // A new radius is drawn on every start, between 30 and 60 with the defaults.
            CircleRadius.Value = Random.Range(CircleRadiusMin.Value, CircleRadiusMax.Value);
            // target.Value must be set before the task starts, because every step reads its
            // transform.
            lastTargetPosition = target.Value.transform.position;
            startAngle = true;
            // An interval chain stopped when the task ended goes on from the new start.
            if (resetRoutine != null && CircleOnInterval.Value) resetRoutine = StartCoroutine(Reset(Interval.Value));

            // Health may be missing at start. OnUpdate keeps looking for it until it is found.
            objectHealth = transform.root.GetComponent<Health>();
            if(objectHealth != null)
            {
                lastHealth = objectHealth.CurrentHealth;
            }

            GetClosestAngle();
            hasMoved = true;
        }

        // Keep circling around the target. The task keeps running.
        public override TaskStatus OnUpdate()
        {
            if (objectHealth == null)
            {
                objectHealth = transform.root.GetComponent<Health>();
                if (objectHealth != null)
                {
                    lastHealth = objectHealth.CurrentHealth;
                }
            }
            IsTargetMoving();

            if(NewPositionOnDamage.Value)
            {
                CheckObjectHealth();
            }

            // Squared distances avoid a square root. An arriveDistance of 2 means arrival within a
            // squared distance of 4.
            if (Vector3.SqrMagnitude(transform.position - lastCirclePosition) < arriveDistance.Value * arriveDistance.Value)
            {
                if (KeepCircling.Value)
                {
                    SetAngle();
                    hasMoved = false;
                }
                else
                {
                    hasMoved = false;
                }
            }
            return TaskStatus.Running;
        }

        //change the destination after a few seconds
        private IEnumerator Reset(float time)
        {
            yield return new WaitForSeconds(time);
            if(startAngle)
            {
                SetStartAngle();
            }
            else
            {
                SetAngle();
            }
            hasMoved = false;
        }

        //interpolate over the circle
        private void SetAngle()
        {
            // Angle is a fraction of a full turn, and each 0.1 step is 36°. Side 0 counts up and
            // wraps from 1.1 to 0. Side 1 counts down and jumps from 0 to 1. For example, 0.3 to
            // 0.4 moves the point from 108° to 144°.
            if (moveToSide == 0)
            {
                angle += 0.1f;
                if (angle >= 1.1f)
                {
                    angle = 0f;
                }
            }
            else
            {
                angle -= 0.1f;

                if (angle <= 0f)
                {
                    angle = 1f;
                }
            }
            lastCirclePosition = RandomCircle(target.Value.transform.position, CircleRadius.Value, angle);
            SetDestination(lastCirclePosition);
            if (CircleOnInterval.Value)
            {
                // Each interval step schedules a Reset, and Reset calls SetAngle again, so the
                // coroutines chain one after another for as long as the task runs. A pending
                // Reset is stopped first, so only one chain runs.
                if (resetRoutine != null) Owner.StopCoroutine(resetRoutine);
                resetRoutine = StartCoroutine(Reset(Interval.Value));
            }
            hasMoved = true;
        }

        /// <summary>
        /// finds the closest angle to be on the circle.
        /// </summary>
        private void GetClosestAngle()
        {
            float calculateAngle = 0f;

            float[] possibleDistances = new float[10];
            float smallest = 0;

            // Ten sample points, at 0°, 36° and so on up to 324°. On a tie the earlier index is
            // kept.
            for(int i = 0; i < 10; i++)
            {
                Vector3 tryPosition = RandomCircle(target.Value.transform.position, CircleRadius.Value, calculateAngle);
                possibleDistances[i] = Vector3.SqrMagnitude(tryPosition - transform.position);

                calculateAngle += 0.1f;
            }

            for (int i = 1; i < 10; i++)
            {
                if(possibleDistances[(int)smallest] > possibleDistances[i])
                {
                    smallest = i;
                }
            }
            // smallest is a float, so the division keeps the fraction. Index 3 gives 0.3, which is
            // 108°.
            angle = (smallest / 10);

            // A positive dot product means the ship faces away from the target, and it then
            // circles by decreasing the angle.
            if(Vector3.Dot(transform.forward,transform.position - target.Value.transform.position) > 0)
            {
                moveToSide = 1;
            }
            else
            {
                moveToSide = 0;
            }

            lastCirclePosition = RandomCircle(target.Value.transform.position, CircleRadius.Value, angle);
            SetDestination(lastCirclePosition);
            hasMoved = true;
        }

        /// <summary>
        /// calculates the angle at which the ai is standing toward it's target
        /// </summary>
        private void SetStartAngle()
        {
            Vector3 offset = transform.position - target.Value.transform.position;
            Vector3 cross = Vector3.Cross(Vector3.up, Vector3.forward);
            angle = Vector3.Angle(Vector3.forward, new Vector3(offset.x, 0f, offset.z));
            float sign = Mathf.Sign(Vector3.Dot(offset, cross));
            float signed_angle = (sign * angle);
            // Vector3.Angle returns 0–180 degrees from +z, signed positive toward +x. As a
            // fraction of a full turn it is the bearing that RandomCircle reads.
            angle = Mathf.Repeat(signed_angle / 360f, 1f);
            startAngle = false;
            SetAngle();
        }

        //function to get a point on a circle.
        private Vector3 RandomCircle(Vector3 center, float radius, float angle)
        {
            // Angle 0 lies on +z from the centre, 0.25 on +x, 0.5 on -z. The point stays at the
            // centre's height.
            float ang = angle * 360;
            Vector3 pos;
            pos.x = center.x + radius * Mathf.Sin(ang * Mathf.Deg2Rad);
            pos.y = center.y;
            pos.z = center.z + radius * Mathf.Cos(ang * Mathf.Deg2Rad);
            return pos;
        }

        //check if the target is moving, and set a new position on circle depending on bools
        private void IsTargetMoving()
        {
            // The target counts as moving after shifting more than 5 units (25 squared).
            if(Vector3.SqrMagnitude(target.Value.transform.position - lastTargetPosition) > 25f)
            {
                lastTargetPosition = target.Value.transform.position;
                if(CircleOnInterval.Value)
                {
                    if (resetRoutine != null) Owner.StopCoroutine(resetRoutine);
                    resetRoutine = StartCoroutine(Reset(Interval.Value));
                    hasMoved = true;
                }
                else
                {
                    GetClosestAngle();
                    hasMoved = false;
                }
            }
        }

        //check if the ship has been hit, and set a new position on the circle
        private void CheckObjectHealth()
        {
            // lastHealth only follows drops. After a heal it keeps the lower value, so only a hit
            // that falls below it counts as new damage.
            if(objectHealth != null && lastHealth > objectHealth.CurrentHealth)
            {
                lastHealth = objectHealth.CurrentHealth;
                SetAngle();
                lastCirclePosition = RandomCircle(target.Value.transform.position, CircleRadius.Value, angle);
                SetDestination(lastCirclePosition);
            }
        }

        // Reset the public variables
        public override void OnReset()
        {
            base.OnReset();
            target = null;
        }

        public override void OnEnd()
        {
            base.OnEnd();
            // Makes the next interval Reset compute a start angle first.
            startAngle = true;
            if (resetRoutine != null) Owner.StopCoroutine(resetRoutine);
        }
    }
}
