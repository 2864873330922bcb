// Stand-in wiring (not a Unity API): ties the physics, particle, audio and navigation stand-ins to the engine loop's hooks, runs the service stand-ins' answers on the next frame, and clears their static state on EngineHost.OnReset.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class EngineHooks
    {
        static bool s_Hooked;
        static readonly object s_Lock = new object();
        static readonly List<Action> s_NextFrame = new List<Action>();

        /// <summary>Subscribes once; every stand-in with per-frame work or static state calls this from its static constructor.</summary>
        internal static void Ensure()
        {
            lock (s_Lock)
            {
                if (s_Hooked)
                    return;
                s_Hooked = true;
            }
            EngineHost.BeforeFrame += OnBeforeFrame;
            EngineHost.FixedStep += OnFixedStep;
            EngineHost.AfterFrame += OnAfterFrame;
            EngineHost.OnReset += OnReset;
        }

        /// <summary>
        /// Runs the action at the start of the next frame, as an SDK answers from its own update;
        /// what is still waiting is dropped on reset.
        /// </summary>
        internal static void NextFrame(Action action)
        {
            Ensure();
            s_NextFrame.Add(action);
        }

        static void OnBeforeFrame()
        {
            if (s_NextFrame.Count == 0)
                return;
            Action[] batch = s_NextFrame.ToArray();
            s_NextFrame.Clear();
            foreach (Action action in batch)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // After the scripts' FixedUpdate, as Unity's physics step follows it.
        static void OnFixedStep()
        {
            Rigidbody.StepAll(Time.fixedDeltaTime);
        }

        // After LateUpdate: agents move, particles and sounds run their time.
        static void OnAfterFrame()
        {
            AI.NavMeshAgent.FrameAll();
            ParticleSystem.FrameAll();
            AudioSource.FrameAll();
        }

        static void OnReset()
        {
            s_NextFrame.Clear();
            Networking.NetworkTransport.Shutdown();
            Networking.Match.NetworkMatch.ResetAll();
            Networking.Utility.Reset();
            RenderSettings.Reset();
            LightmapSettings.Reset();
            AudioListener.ResetState();
            EventSystems.EventSystem.ResetAll();
        }
    }
}
