// Stand-in for Unity's UnityEngine.ParticleSystem: keeps play state and time; emits for main.duration (or loops), and particles outlive emission by main.startLifetime. No particles are drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        static ParticleSystem() { EngineHooks.Ensure(); }

        /// <summary>The main module: a view onto its system, as in Unity (writes go to the system).</summary>
        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system) { m_System = system; }

            public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = Mathf.Max(0.05f, value); } }
            public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
            public float startLifetimeMultiplier { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = Mathf.Max(0f, value); } }
            public bool playOnAwake { get { return m_System.m_PlayOnAwake; } set { m_System.m_PlayOnAwake = value; } }
        }

        float m_Duration = 5f;
        bool m_Loop = true;
        float m_StartLifetime = 5f;
        bool m_PlayOnAwake = true;

        bool m_Awoken;
        bool m_Playing;     // started and not stopped (emitting or its particles still alive)
        bool m_Paused;
        bool m_Emitting;
        float m_Remaining;  // how long the last particles live on once emission has ended
        float m_Time;

        public MainModule main { get { return new MainModule(this); } }

        /// <summary>Playback position within the emission cycle, in seconds.</summary>
        public float time { get { return m_Time; } set { m_Time = Mathf.Max(0f, value); } }

        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public bool isPaused { get { return m_Paused; } }
        public bool isEmitting { get { return m_Emitting && !m_Paused; } }

        bool AliveSelf { get { return m_Emitting || m_Remaining > 0f; } }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren)
                return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
                ps.PlaySelf();
        }

        void PlaySelf()
        {
            m_Awoken = true;
            if (m_Paused)
            {
                m_Paused = false;
                m_Playing = true;
                return;
            }
            if (!m_Playing)
                m_Time = 0f;
            m_Playing = true;
            m_Emitting = true;
        }

        public void Stop() { Stop(true); }

        /// <summary>Stops emitting; the particles already out die over their lifetime.</summary>
        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_Awoken = true;
                if (ps.m_Emitting)
                {
                    ps.m_Emitting = false;
                    ps.m_Remaining = ps.m_StartLifetime;
                }
                ps.m_Playing = false;
                ps.m_Paused = false;
            }
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.m_Playing || ps.AliveSelf)
                    ps.m_Paused = true;
            }
        }

        public bool IsAlive() { return IsAlive(true); }

        /// <summary>True while emitting or while particles it emitted still live.</summary>
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.AliveSelf)
                    return true;
            }
            return false;
        }

        /// <summary>Advances by t seconds (from the start when restart) and leaves the system paused, as Unity does.</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_Awoken = true;
                if (restart || (!ps.m_Playing && !ps.AliveSelf))
                {
                    ps.m_Time = 0f;
                    ps.m_Remaining = 0f;
                    ps.m_Emitting = true;
                }
                ps.m_Playing = true;
                ps.Advance(t);
                ps.m_Paused = true;
            }
        }

        void Advance(float dt)
        {
            if (dt <= 0f)
                return;
            m_Time += dt;
            if (m_Emitting)
            {
                if (m_Loop)
                {
                    if (m_Time >= m_Duration)
                        m_Time %= m_Duration;
                }
                else if (m_Time >= m_Duration)
                {
                    m_Emitting = false;
                    m_Remaining = m_StartLifetime - (m_Time - m_Duration);
                    m_Time = m_Duration;
                    if (m_Remaining <= 0f)
                    {
                        m_Remaining = 0f;
                        m_Playing = false;
                    }
                }
            }
            else if (m_Remaining > 0f)
            {
                m_Remaining -= dt;
                if (m_Remaining <= 0f)
                {
                    m_Remaining = 0f;
                    m_Playing = false;
                }
            }
        }

        /// <summary>One engine frame for every system on an active object: play-on-awake, then time advances unless paused.</summary>
        internal static void FrameAll()
        {
            foreach (ParticleSystem ps in Object.FindObjectsOfType<ParticleSystem>())
            {
                if (ps == null)
                    continue;
                if (!ps.m_Awoken)
                {
                    ps.m_Awoken = true;
                    if (ps.m_PlayOnAwake)
                        ps.PlaySelf();
                    continue;
                }
                if (!ps.m_Paused && ps.AliveSelf)
                    ps.Advance(Time.deltaTime);
            }
        }
    }
}
