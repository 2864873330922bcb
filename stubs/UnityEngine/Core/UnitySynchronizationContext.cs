// Stand-in for Unity's UnitySynchronizationContext: work posted to the main thread's context (await, TaskScheduler.FromCurrentSynchronizationContext) runs on the main thread each frame.
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    internal sealed class UnitySynchronizationContext : SynchronizationContext
    {
        static readonly UnitySynchronizationContext s_Main = new UnitySynchronizationContext();
        static readonly List<KeyValuePair<SendOrPostCallback, object>> s_Queue = new List<KeyValuePair<SendOrPostCallback, object>>();
        static int s_MainThreadId = -1;

        static UnitySynchronizationContext()
        {
            // As in Unity, posted work runs late in the frame, after Update and LateUpdate.
            EngineHost.AfterFrame += ExecuteTasks;
            EngineHost.OnReset += () => { lock (s_Queue) s_Queue.Clear(); };
        }

        /// <summary>Makes the thread that runs the frames the main thread, with this context, as Unity sets it up.</summary>
        internal static void Install()
        {
            if (SynchronizationContext.Current == s_Main) return;
            s_MainThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(s_Main);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (s_Queue) s_Queue.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread.ManagedThreadId == s_MainThreadId)
            {
                d(state);
                return;
            }
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        static void ExecuteTasks()
        {
            KeyValuePair<SendOrPostCallback, object>[] batch;
            lock (s_Queue)
            {
                if (s_Queue.Count == 0) return;
                batch = s_Queue.ToArray();
                s_Queue.Clear();
            }
            foreach (KeyValuePair<SendOrPostCallback, object> task in batch)
            {
                try
                {
                    task.Key(task.Value);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
