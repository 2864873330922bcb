/*
 * A condition that always returns Running while tracking the object tagged Player through the
 * shared Target variable. OnStart and OnUpdate take that object's root as the target, and
 * lastTarget remembers the last non-null one. When Target is null after a target was known, a
 * timer coroutine starts, SightedInTime is set true and FollowTarget points at the last known
 * target; after TargetCanBeGoneFor seconds, SightedInTime goes false if Target then equals that
 * remembered object.
 */
using UnityEngine;
using System.Collections;

namespace BehaviorDesigner.Runtime.Tasks.Basic.UnityBehaviour
{
    [TaskDescription("Checks if the object is not null if not it Returns Success.")]
    [TaskCategory("Basic/Behaviour")]
    public class ObjectWasSeen : Conditional
    {
        public SharedGameObject Target;
        public SharedBool SightedInTime;
        public SharedFloat TargetCanBeGoneFor = 30;
        public SharedGameObject FollowTarget;
        public SharedGameObjectList allyList;
        private GameObject lastTarget;
        private bool allowedToRunTimer = true;
        

        // find the target, and start checking for seek.
        public override void OnStart()
        {
            base.OnStart();
            //set lastTarget & set target
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            GameObject newTarget = player != null ? player.transform.root.gameObject : null;
            lastTarget = newTarget;
            Target.Value = newTarget;
            FollowTarget.Value = newTarget;
        }

        public override TaskStatus OnUpdate()
        {
            //if the target is null, do things for object follow
            if (Target.Value == null)
            {
                GameObject player = GameObject.FindGameObjectWithTag("Player");
                // Target is refilled whenever it is null and a Player-tagged object exists, so the
                // timer branch below only runs while no such object is found.
                if (player != null) Target.Value = player.transform.root.gameObject;
            }

            //if target is not equal to last target or not null
            if (Target.Value != lastTarget && Target.Value != null)
            {
                lastTarget = Target.Value;
            }

            if(allowedToRunTimer && lastTarget != null && Target.Value == null)
            {
                StartCoroutine(Timer());
                SightedInTime.Value = true;
                // allowedToRunTimer blocks a second timer until the running one finishes.
                allowedToRunTimer = false;
            }
            return TaskStatus.Running;
        }

        IEnumerator Timer()
        {
            GameObject cTarget = lastTarget;
            FollowTarget.Value = lastTarget;

            yield return new WaitForSeconds(TargetCanBeGoneFor.Value);
            if(Target.Value == cTarget)
            {
                SightedInTime.Value = false;
            }

            allowedToRunTimer = true;
        }

        void LightReset()
        {
            allowedToRunTimer = true;
            SightedInTime = false;
        }

        // Reset the public variables
        public override void OnReset()
        {
            base.OnReset();
        }
    }
}
