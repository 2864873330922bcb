/*
 * Relays this object's physics trigger enter and exit to UnityEvents assigned in the inspector,
 * once without arguments and once with the root transform of the other collider. Listeners thus
 * receive the whole object rather than the child collider that touched.
 */
using System;
using UnityEngine;

public class TriggerEvents : MonoBehaviour 
{
    public UnityEngine.Events.UnityEvent OnTriggerEnterEvent;
    public UnityEngine.Events.UnityEvent OnTriggerExitEvent;
    public TriggeredObjectEvent OnObjectEnteredTriggerEvent;
    public TriggeredObjectEvent OnObjectExitedTriggerEvent;

    void OnTriggerEnter(Collider other)
    {
        if (OnTriggerEnterEvent != null)
        {
            OnTriggerEnterEvent.Invoke();
        }

        if (OnObjectEnteredTriggerEvent != null)
        {
            OnObjectEnteredTriggerEvent.Invoke(other.transform.root);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (OnTriggerExitEvent != null)
        {
            OnTriggerExitEvent.Invoke();
        }

        if (OnObjectExitedTriggerEvent != null)
        {
            OnObjectExitedTriggerEvent.Invoke(other.transform.root);
        }
    }

    /// <summary>
    /// A concrete serializable subclass, so that the Transform-argument event shows in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    public class TriggeredObjectEvent : UnityEngine.Events.UnityEvent<Transform>
    {
    }
}
