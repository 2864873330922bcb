/*
 * Turns this object's collider into a trigger and keeps a list of the colliders inside it, each
 * with the Health found on it or its parents. It exposes Action callbacks for enter, exit, empty,
 * and per-root-transform enter and exit, and callers can also set IsEmpty directly. Update drops
 * entries whose transform is gone, whose Health reports dead or whose object is inactive.
 * OnDisable clears everything and asks TriggerObjects on the tracked objects to forget this one,
 * which keeps pairs of TriggerObjects consistent.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class TriggerObject : MonoBehaviour
{
    [Serializable]
    public class CollisionData
    {
        public Transform Transform;
        /// <summary>
        /// Looked up with GetComponentInParent on entry. When no Health exists it is null, and then
        /// only existence and activity decide removal.
        /// </summary>
        public readonly Health Health;

        public CollisionData(Transform transform, Health health)
        {
            Transform = transform;
            Health = health;
        }
    }

    enum TriggerType
    {
        SphereCollider,
        BoxCollider,
        OtherCollider
    }

    Collider trigger;
    public Action OnTriggerEnterEvent;
    public Action OnTriggerExitEvent;
    public Action OnTriggerEmptyEvent;
    public Action<Transform> OnTransformEnterEvent;
    public Action<Transform> OnTransformExitEvent;
    /// <summary>
    /// Cleared on each enter and set again whenever the list becomes empty.
    /// </summary>
    public bool IsEmpty = true;
    TriggerType triggerType;
    List<CollisionData> collisions = new List<CollisionData>(0);
    public List<CollisionData> Collisions => collisions;

    /// <summary>
    /// Treats disabling as everything leaving: the exit and empty callbacks fire and the list is
    /// cleared, so a re-enabled trigger starts empty.
    /// </summary>
    void OnDisable()
    {
        IsEmpty = true;
        if (OnTriggerExitEvent != null)
        {
            OnTriggerExitEvent();
        }
        
        for (int i = 0; i < collisions.Count; i++)
        {
            if (collisions[i].Transform != null)
            {
                // The tracked object's own TriggerObject drops this transform, which can fire that
                // trigger's exit and empty callbacks.
                TriggerObject triggerObject = collisions[i].Transform.GetComponentInChildren<TriggerObject>();
                if (triggerObject != null)
                {
                    triggerObject.ForceRemoveCollision(transform);
                }
            }

            if (OnTransformExitEvent != null && collisions[i].Transform != null)
            {
                // Skipped if the tracked Transform has been destroyed, because .root cannot be read.
                OnTransformExitEvent(collisions[i].Transform.root);
            }
        }

        if (OnTriggerEmptyEvent != null)
        {
            OnTriggerEmptyEvent();
        }

        collisions.Clear();        
    }

    void Awake()
    {
        // When there is no collider, a SphereCollider is added; any collider found is forced to be
        // a trigger below.
        trigger = GetComponent<Collider>();

        if (trigger != null)
        {
            if (trigger is BoxCollider)
            {
                triggerType = TriggerType.BoxCollider;
            }
            else if (trigger is SphereCollider)
            {
                triggerType = TriggerType.SphereCollider;
            }
            else
            {
                triggerType = TriggerType.OtherCollider;
            }
        }
        else
        {
            trigger = gameObject.AddComponent<SphereCollider>();
            triggerType = TriggerType.SphereCollider;
        }

        trigger.isTrigger = true;
    }

    public void SetLayer(int triggerLayer)
    {
        gameObject.layer = triggerLayer;
    }

    public void SetRadius(float radius)
    {
        // Only sphere triggers have a radius to set.
        if(triggerType != TriggerType.SphereCollider) 
        {
            Debug.LogError("Attempting to modify radius of a collider that is not of type SphereCollider");
        }

        SphereCollider sphere = (SphereCollider)trigger;
        sphere.radius = radius;
    }

    void OnTriggerEnter(Collider col)
    {
        // The entry stores the collider's own transform, while OnTransformEnterEvent receives its
        // root.
        collisions.Add(new CollisionData(col.transform, col.gameObject.GetComponentInParent<Health>()));
        IsEmpty = false;

        if (OnTriggerEnterEvent != null)
        {
            OnTriggerEnterEvent();
        }

        if (OnTransformEnterEvent != null)
        {
            OnTransformEnterEvent(col.transform.root);
        }
    }

    void OnTriggerExit(Collider col)
    {
        // Removes only the first entry for this collider; the exit callbacks fire even if none
        // matched.
        for (int i = 0; i < collisions.Count; i++)
        {
            if (col.transform == collisions[i].Transform)
            {
                collisions.RemoveAt(i);
                break;
            }
        }

        if (OnTriggerExitEvent != null)
        {
            OnTriggerExitEvent();
        }

        if (OnTransformExitEvent != null)
        {
            OnTransformExitEvent(col.transform.root);
        }

        if (collisions.Count == 0)
        {
            IsEmpty = true;
            if (OnTriggerEmptyEvent != null)
            {
                OnTriggerEmptyEvent();
            }
        }
    }

    public void ForceRemoveCollision(Transform collisionTransform)
    {
        // Removes every entry for the transform and raises one exit callback per removed entry.
        // The empty check that follows fires OnTriggerEmptyEvent whenever the list is empty, even
        // if nothing was removed.
        for (int i = collisions.Count - 1; i >= 0; i--)
        {
            if (collisions[i].Transform == collisionTransform)
            {
                collisions.RemoveAt(i);
                if (OnTriggerExitEvent != null)
                {
                    OnTriggerExitEvent();
                }
            }
        }
        if (collisions.Count == 0)
        {
            IsEmpty = true;
            if (OnTriggerEmptyEvent != null)
            {
                OnTriggerEmptyEvent();
            }
        }        
    }

    // Update is called once per frame
    void Update()
    {
        if (IsEmpty)
        {
            return;
        }

        // Walks backwards so that RemoveAt keeps the remaining indexes valid. Because && binds
        // tighter than ||, an entry is removed when its transform is destroyed, when it has Health
        // that is not alive, or when its object is inactive in the hierarchy.
        for (int i = collisions.Count-1; i >= 0; i--)
        {
            if(collisions[i].Transform == null || (collisions[i].Health != null && !collisions[i].Health.IsAlive() || !collisions[i].Transform.gameObject.activeInHierarchy))
            {
                collisions.RemoveAt(i);
                if (OnTriggerExitEvent != null)
                {
                    OnTriggerExitEvent();
                }
            }
        }

        // If a caller has set IsEmpty to false while no entry is listed, the next Update resets it
        // here and fires the empty callback.
        if (collisions.Count == 0)
        {
            IsEmpty = true;
            if (OnTriggerEmptyEvent != null)
            {
                OnTriggerEmptyEvent();
            }
        }
    }
}
