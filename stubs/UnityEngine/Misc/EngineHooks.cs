// Stand-in wiring (not a Unity API): ties the physics, particle, audio and navigation stand-ins to the engine loop's hooks, and clears their static state on EngineHost.OnReset.
namespace UnityEngine
{
    internal static class EngineHooks
    {
        static bool s_Hooked;
        static readonly object s_Lock = new object();

        /// <summary>Subscribes once; every stand-in with per-frame work or static state calls this from its static constructor.</summary>
        internal static void Ensure()
        {
            lock (s_Lock)
            {
                if (s_Hooked)
                    return;
                s_Hooked = true;
            }
            EngineHost.FixedStep += OnFixedStep;
            EngineHost.AfterFrame += OnAfterFrame;
            EngineHost.OnReset += OnReset;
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
