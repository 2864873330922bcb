// Stand-in for Unity's UnityEngine.AudioSource, AudioClip, AudioListener and AudioType: playback state and time are kept and run out with the clip's length; no sound is made.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN = 0,
        ACC = 1,
        AIFF = 2,
        IT = 10,
        MOD = 12,
        MPEG = 13,
        OGGVORBIS = 14,
        S3M = 17,
        WAV = 20,
        XM = 21,
        XMA = 22,
        VAG = 23,
        AUDIOQUEUE = 24
    }

    public sealed class AudioClip : Object
    {
        float m_Length;

        AudioClip()
        {
        }

        public float length { get { return m_Length; } }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            clip.m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return clip;
        }
    }

    public sealed class AudioListener : Behaviour
    {
        static AudioListener() { EngineHooks.Ensure(); }

        /// <summary>Pauses every audio source while true (their time stands still).</summary>
        public static bool pause { get; set; }

        internal static void ResetState()
        {
            pause = false;
        }
    }

    public class AudioSource : Behaviour
    {
        static AudioSource() { EngineHooks.Ensure(); }

        float m_Volume = 1f;
        float m_Pitch = 1f;
        bool m_Playing;
        bool m_Paused;
        bool m_Awoken;
        float m_Time;
        readonly List<float> m_OneShots = new List<float>();

        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public bool ignoreListenerPause;

        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = Mathf.Clamp(value, -3f, 3f); } }

        public bool isPlaying { get { return m_Playing && !m_Paused; } }

        /// <summary>How many PlayOneShot sounds are still sounding (not Unity API; lets a test hear them).</summary>
        public int oneShotsPlaying { get { return m_OneShots.Count; } }

        public void Play()
        {
            m_Awoken = true;
            if (clip == null)
                return;
            m_Time = 0f;
            m_Playing = true;
            m_Paused = false;
        }

        public void Stop()
        {
            m_Awoken = true;
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
            m_OneShots.Clear();
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
                return;
            m_OneShots.Add(clip.length);
        }

        void Advance(float dt)
        {
            // Time runs forward at the absolute pitch rate, so a negative pitch moves the clip
            // ahead here; in Unity a negative pitch plays the clip backwards.
            float step = dt * Mathf.Abs(m_Pitch);
            for (int i = m_OneShots.Count - 1; i >= 0; i--)
            {
                m_OneShots[i] -= step;
                if (m_OneShots[i] <= 0f)
                    m_OneShots.RemoveAt(i);
            }
            if (!m_Playing || m_Paused || clip == null)
                return;
            m_Time += step;
            float length = clip.length;
            if (m_Time >= length)
            {
                if (loop && length > 0f)
                    m_Time %= length;
                else
                {
                    m_Playing = false;
                    m_Time = 0f;
                }
            }
        }

        /// <summary>One engine frame for every enabled source on an active object: play-on-awake, then playback time (real time) runs.</summary>
        internal static void FrameAll()
        {
            foreach (AudioSource src in Object.FindObjectsOfType<AudioSource>())
            {
                if (src == null || !src.enabled)
                    continue;
                // A play-on-awake source starts only on the first frame it is found enabled, and
                // that frame advances no time; Unity starts it when the component awakes or is
                // enabled again.
                if (!src.m_Awoken)
                {
                    src.m_Awoken = true;
                    if (src.playOnAwake)
                        src.Play();
                    continue;
                }
                if (AudioListener.pause && !src.ignoreListenerPause)
                    continue;
                src.Advance(Time.unscaledDeltaTime);
            }
        }
    }
}
