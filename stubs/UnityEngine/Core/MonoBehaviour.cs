// Stand-in for Unity's UnityEngine.MonoBehaviour (script base: coroutines, Invoke; messages found by name by the engine loop).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_StartQueued;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new System.NullReferenceException("routine is null");
            return Scheduler.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result;
            if (!Engine.TryInvokeByName(this, methodName, value, value != null, out result) || !(result is IEnumerator))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Scheduler.Start(this, (IEnumerator)result, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { Scheduler.Stop(this, routine); }
        public void StopCoroutine(Coroutine routine) { Scheduler.Stop(this, routine); }
        public void StopCoroutine(string methodName) { Scheduler.Stop(this, methodName); }

        public void Invoke(string methodName, float time) { Scheduler.AddInvoke(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0.00001f && repeatRate != 0f) throw new UnityException("Invoke repeat rate has to be larger than 0.00001F");
            Scheduler.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }
    }

    public class UnityException : System.Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, System.Exception inner) : base(message, inner) { }
    }
}
