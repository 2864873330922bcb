// Stand-in for Unity's UnityEngine.Events (UnityAction delegates, UnityEventBase and UnityEvent with 0-2 arguments); listeners are called in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Holds the runtime listeners of an event as delegates, in the order they were added.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<Delegate> m_Listeners = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null)
                m_Listeners.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            // Unity removes every registration of the same target and method.
            m_Listeners.RemoveAll(d => d.Equals(call));
        }

        /// <summary>Removes all listeners added from code.</summary>
        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

        /// <summary>Snapshot of the listeners, so a listener may add or remove listeners while the event runs.</summary>
        protected Delegate[] Calls()
        {
            return m_Listeners.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            foreach (Delegate d in Calls())
                ((UnityAction)d)();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Calls())
                ((UnityAction<T0>)d)(arg0);
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
    }
}
