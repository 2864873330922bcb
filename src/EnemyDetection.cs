/*
 * Tracks ships inside this object's trigger and, while any are present, picks one every half
 * second and raises FireOnEnemy with it. Trigger enter and exit maintain the target list and start
 * or stop the loop. The loop prefers the lowest-health living target. Enabling and disabling stop
 * and restart the loop, so it survives the component being toggled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EnemyDetection : MonoBehaviour
{
    public class FireEvent : UnityEvent<Transform>
    { }

    private class Target
    {
        public Transform Enemy;
        public Health Health;

        /// <summary>
        /// Health is read once from the same root object, when the ship enters.
        /// </summary>
        public Target(Transform t)
        {
            Enemy = t;
            Health = t.GetComponent<Health>();
        }
    }

    private Transform curTarget;
    private List<Target> targets = new List<Target>();

    public FireEvent FireOnEnemy = new FireEvent();

    private void OnEnable()
    {
        // Ships still in range when the loop was stopped are targeted again, by a single loop.
        if (targets.Count > 0)
        {
            StopCoroutine("LoopThroughTargets");
            StartCoroutine("LoopThroughTargets");
        }
    }

    private void OnDisable()
    {
        StopCoroutine("LoopThroughTargets");
    }


    /// <summary>
    /// Shared by every run of the loop, so only the first shot in this component's lifetime waits
    /// 5.5 seconds.
    /// </summary>
    private bool firstShot = true;
    public void OnTriggerEnter(Collider other)
    {
        // Keyed by root, so a ship with two colliders adds two entries, and each collider's exit
        // removes one.
        Target target = new Target(other.transform.root);
        targets.Add(target);
        EventManager.ShipInFiringRange(transform.root, Vector3.Distance(transform.position, other.transform.position));

        // Starts the loop only on the first arrival; later arrivals join the list that the running
        // loop reads.
        if (targets.Count == 1)
        {
            StartCoroutine("LoopThroughTargets");
        }
    }

    public void OnTriggerExit(Collider other)
    {
        // Find returns the first entry for that root, or null, in which case Remove does nothing.
        targets.Remove(targets.Find(x => x.Enemy == other.transform.root));
        if (targets.Count == 0)
        {
            StopCoroutine("LoopThroughTargets");
            EventManager.NoShipInFiringRange();
        }

        // Losing the current target sends null right away, so listeners stop aiming at it before
        // the next loop tick.
        if (curTarget == other.transform.root)
        {
            curTarget = null;
            if (FireOnEnemy != null)
            {
                FireOnEnemy.Invoke(null);
            }
        }
    }

    private IEnumerator LoopThroughTargets()
    {
        while (targets.Count > 0)
        {
            if (targets.Count > 1)
            {
                // Ascending current health puts the weakest ship first. With a single target there
                // is no sorting or dead-target removal, and a dead lone target just yields null.
                targets.Sort((x, y) => x.Health.CurrentHealth.CompareTo(y.Health.CurrentHealth));

                // Remove targets that are inactive
                while (targets.Count > 0 && targets[0].Health.IsAlive() == false)
                {
                    targets.RemoveAt(0);
                }
            }

            // Set current target
            curTarget = targets.Count > 0 && targets[0].Health.IsAlive() == true ? targets[0].Enemy : null;


            if (firstShot)
            {
                yield return new WaitForSeconds(5.5f);
                firstShot = false;
            }

            if (FireOnEnemy != null)
            {
                // curTarget can be null here, and listeners receive that null.
                FireOnEnemy.Invoke(curTarget);
            }

            yield return new WaitForSeconds(0.5f);
        }
        yield return null;
    }
}
