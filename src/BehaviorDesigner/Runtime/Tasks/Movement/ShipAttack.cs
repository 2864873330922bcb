/*
 * Behavior task that each tick tells the agent's BehaviorEventListener to attack a game object and
 * always returns Running. Without useTags it uses the fixed target. With useTags it picks the
 * nearest object from a gathered list and writes that pick to returnedObject. The list holds
 * objects with targetTag, or, when the tag is empty, colliders within magnitude on
 * objectLayerMask, plus the fixed target when useTagsAndTarget is set.
 */
namespace BehaviorDesigner.Runtime.Tasks.Movement {
    using UnityEngine;
    using System.Collections.Generic;

    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
    [TaskCategory("Action")]

    public class ShipAttack : Action {
        public SharedFloat magnitude = 5;
        [Tooltip("if you want to object to attack multiple enemy set this to true")]
        public SharedBool useTags = false;
        public LayerMask objectLayerMask;
        public SharedBool useTagsAndTarget;
        [Tooltip("tag of the object you want to attack")]
        public SharedString targetTag;
        [Tooltip("object you want to attack")]
        public SharedGameObject target;
        public SharedGameObject returnedObject;

        BehaviorEventListener listener;

        /// <summary>
        /// Parallel lists: objectdistance[i] is the squared distance to objects[i], rebuilt on
        /// every choseTarget call.
        /// </summary>
        List<GameObject> objects = new List<GameObject>();
        List<float> objectdistance = new List<float>();
        float lastDistance;
        GameObject attackTarget;

        public override void OnAwake() {
            listener = GetComponent<BehaviorEventListener>();

            if (listener == null) {
                Debug.LogError("There is no BehaviorEventListener attached to the BehaviorAgent");
            }

            // useTagsAndTarget implies useTags, so OnUpdate takes the list branch.
            if (useTagsAndTarget.Value) {
                Debug.Log("11");
                useTags.Value = true;
               
            }

            if (useTags.Value || useTagsAndTarget.Value) {
                FindShipsWithTags();
                choseTarget();
                useTags.Value = true;
            }

        }

        public override TaskStatus OnUpdate() {

            if (!useTags.Value) {
                if (listener != null) {
                    if (target.Value != null) {
                        listener.ShipAttack(target.Value);                     
                    }

                }
            }

            else //if useTags is set to true
            {
                returnedObject.Value = null;

                // The list is only refilled when it is empty. Objects found earlier stay in it
                // until destroyed, and later arrivals are not picked up.
                if (objects.Count == 0) {
                    FindShipsWithTags();
                }

                returnedObject.Value = choseTarget();

                if (returnedObject.Value != null) {
                    listener.ShipAttack(returnedObject.Value);
                }

            }

            return TaskStatus.Running;
        }

        public void FindShipsWithTags() {

            // The fixed target goes in only when the list is empty, so it sits at index 0 and wins
            // ties with later entries.
            if (useTagsAndTarget.Value && objects.Count == 0) {
                objects.Add(target.Value);
            }

            // A non-empty tag replaces the sphere search; magnitude is used only as that sphere's
            // radius. Entries are appended without de-duplication, so an object with several
            // colliders in range appears more than once.
            if (!string.IsNullOrEmpty(targetTag.Value)) {
                var objs = GameObject.FindGameObjectsWithTag(targetTag.Value);
                for (int i = 0; i < objs.Length; i++) {
                    objects.Add(objs[i]);
                }
            }

            else {
                var allCollidersInpheare =
                    Physics.OverlapSphere(transform.position, magnitude.Value, objectLayerMask.value);

                for (int i = 0; i < allCollidersInpheare.Length; i++) {
                    objects.Add(allCollidersInpheare[i].gameObject);
                }
                
            }
           
        }

        public GameObject choseTarget() {

            lastDistance = 0;
            objectdistance = new List<float>();
            // Drops destroyed objects, which compare equal to null in Unity.
            objects.RemoveAll(o => o == null);

            for (int i = 0; i < objects.Count; i++) {
                objectdistance.Add(Vector3.SqrMagnitude(transform.position - objects[i].transform.position));
            }

            // Takes the minimum squared distance, keeping the earliest entry on ties: distances
            // 25, 9 and 16 select the second object. With an empty list nothing is assigned and
            // the previous attackTarget is returned.
            for (int i = 0; i < objects.Count; i++) {
                if (i == 0) {
                    lastDistance = objectdistance[i];
                    attackTarget = objects[i];
                }

                if (objectdistance[i] < lastDistance) {
                    lastDistance = objectdistance[i];
                    attackTarget = objects[i];
                }

            }

            return attackTarget;
        }
    }
}
