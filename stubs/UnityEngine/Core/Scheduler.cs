// Stand-in for Unity's native coroutine and Invoke scheduler (resumes yields at the frame phases Unity uses).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Scheduler
    {
        internal enum WaitKind { None, NextFrame, Seconds, FixedUpdate, EndOfFrame, Coroutine, Async }

        sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
            public bool Cancelled;
        }

        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

        internal static void Clear()
        {
            foreach (Coroutine c in s_Coroutines) c.m_Done = true;
            s_Coroutines.Clear();
            s_Invokes.Clear();
        }

        // ---- coroutines ----

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.m_Destroyed || owner.m_GameObject == null || owner.m_GameObject.m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the behaviour has been destroyed.");
                return null;
            }
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.m_Owner = owner;
            c.m_Routine = routine;
            c.m_MethodName = methodName;
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        static int NextFrame() { return Time.s_FrameCount + 1; }

        /// <summary>Runs the coroutine until its next yield and records what it waits for.</summary>
        static void Step(Coroutine c)
        {
            c.m_Wait = WaitKind.None;
            while (!c.m_Done)
            {
                if (c.m_Owner.m_Destroyed) { Finish(c); return; }
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y == null)
                {
                    Wait(c, WaitKind.NextFrame);
                    return;
                }
                WaitForSeconds wfs = y as WaitForSeconds;
                if (wfs != null)
                {
                    Wait(c, WaitKind.Seconds);
                    c.m_Deadline = Time.s_Time + wfs.m_Seconds;
                    return;
                }
                if (y is WaitForFixedUpdate)
                {
                    Wait(c, WaitKind.FixedUpdate);
                    c.m_NotBeforeFrame = 0;
                    return;
                }
                if (y is WaitForEndOfFrame)
                {
                    Wait(c, WaitKind.EndOfFrame);
                    c.m_NotBeforeFrame = (Engine.s_InFrame && !Engine.s_InEndOfFrame) ? Time.s_FrameCount : NextFrame();
                    return;
                }
                Coroutine other = y as Coroutine;
                if (other != null)
                {
                    if (other.m_Done) continue;
                    Wait(c, WaitKind.Coroutine);
                    c.m_WaitFor = other;
                    other.m_Waiters.Add(c);
                    return;
                }
                AsyncOperation op = y as AsyncOperation;
                if (op != null)
                {
                    Wait(c, WaitKind.Async);
                    c.m_WaitAsync = op;
                    return;
                }
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                Wait(c, WaitKind.NextFrame);
                return;
            }
        }

        static void Wait(Coroutine c, WaitKind kind)
        {
            c.m_Wait = kind;
            c.m_NotBeforeFrame = NextFrame();
            c.m_WaitFor = null;
            c.m_WaitAsync = null;
        }

        static void Finish(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            c.m_Stack.Clear();
            s_Coroutines.Remove(c);
            Coroutine[] waiters = c.m_Waiters.ToArray();
            c.m_Waiters.Clear();
            foreach (Coroutine w in waiters)
                if (!w.m_Done && w.m_Wait == WaitKind.Coroutine && ReferenceEquals(w.m_WaitFor, c)) Step(w);
        }

        static bool Runnable(Coroutine c)
        {
            if (c.m_Done) return false;
            if (c.m_Owner.m_Destroyed || c.m_Owner.m_GameObject == null || !c.m_Owner.m_GameObject.activeInHierarchy) { Finish(c); return false; }
            return true;
        }

        /// <summary>After Update: resume coroutines waiting for a frame, for seconds or for an async operation; run due invokes.</summary>
        internal static void RunFramePhase()
        {
            RunInvokes();
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (!Runnable(c)) continue;
                if (c.m_NotBeforeFrame > Time.s_FrameCount) continue;
                switch (c.m_Wait)
                {
                    case WaitKind.NextFrame:
                        Step(c);
                        break;
                    case WaitKind.Seconds:
                        if (Time.s_Time >= c.m_Deadline) Step(c);
                        break;
                    case WaitKind.Async:
                        if (c.m_WaitAsync == null || c.m_WaitAsync.isDone) Step(c);
                        break;
                }
            }
        }

        internal static void RunFixed()
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.m_Wait == WaitKind.FixedUpdate && Runnable(c)) Step(c);
        }

        internal static void RunEndOfFrame()
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.m_Wait == WaitKind.EndOfFrame && Runnable(c) && c.m_NotBeforeFrame <= Time.s_FrameCount) Step(c);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (ReferenceEquals(c.m_Owner, owner) && ReferenceEquals(c.m_Routine, routine)) Finish(c);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine == null || !ReferenceEquals(routine.m_Owner, owner)) return;
            Finish(routine);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (ReferenceEquals(c.m_Owner, owner) && c.m_MethodName == methodName) Finish(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (ReferenceEquals(c.m_Owner, owner)) Finish(c);
        }

        // ---- invokes ----

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            if (owner.m_Destroyed) return;
            if (!Engine.HasMessage(owner, methodName))
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            InvokeEntry e = new InvokeEntry();
            e.Owner = owner;
            e.Method = methodName;
            e.Due = Time.s_Time + Math.Max(0f, time);
            e.Repeat = repeatRate;
            s_Invokes.Add(e);
        }

        internal static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            foreach (InvokeEntry e in s_Invokes)
                if (ReferenceEquals(e.Owner, owner) && (methodName == null || e.Method == methodName)) e.Cancelled = true;
            s_Invokes.RemoveAll(e => e.Cancelled);
        }

        static void RunInvokes()
        {
            InvokeEntry[] due = s_Invokes.ToArray();
            foreach (InvokeEntry e in due)
            {
                int guard = 0;
                while (!e.Cancelled && e.Due <= Time.s_Time && guard++ < 1000)
                {
                    if (e.Owner.m_Destroyed) { e.Cancelled = true; break; }
                    if (e.Repeat > 0f) e.Due += e.Repeat;
                    else e.Cancelled = true;
                    if (e.Owner.m_GameObject != null && e.Owner.m_GameObject.activeInHierarchy)
                        Engine.CallMessage(e.Owner, e.Method);
                }
            }
            s_Invokes.RemoveAll(e => e.Cancelled);
        }
    }
}
