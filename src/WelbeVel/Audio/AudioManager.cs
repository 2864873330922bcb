/*
 * Plays short sounds on a pool of child AudioSources, one sound per source at a time, so the pitch
 * set for one sound does not bend another. PlayOneShot asks GetFreeSource for an index, sets that
 * source's pitch and its category volume from GetVolume, and records in busyUntil when the sound
 * will end. GetFreeSource reads those end times to reuse a finished source, add a new one, or,
 * once maxSources exist, take over the one ending soonest.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.Audio
{
    /// <summary>
    /// Plays one-shot sounds on a pool of AudioSources under this object, so each sound keeps its
    /// own pitch. The volume a caller gives is scaled by the volume of the sound's SoundType.
    /// </summary>
    public class AudioManager : Singleton<AudioManager>
    {
        [SerializeField]
        [Range(0f, 1f)]
        private float musicVolume = 1f;
        [SerializeField]
        [Range(0f, 1f)]
        private float fxVolume = 1f;
        [SerializeField]
        [Range(0f, 1f)]
        private float uiVolume = 1f;
        [SerializeField]
        [Range(0f, 1f)]
        private float voiceVolume = 1f;

        /// <summary>
        /// When every source is busy and the pool is this large, the source that finishes first
        /// is taken over.
        /// </summary>
        [SerializeField]
        private int maxSources = 16;

        /// <summary>
        /// Kept index-aligned with busyUntil, so the same index names a source and its end time. An
        /// entry turns null if its child object is destroyed, and GetFreeSource then rebuilds it at
        /// the same index.
        /// </summary>
        private readonly List<AudioSource> sources = new List<AudioSource>();
        private readonly List<float> busyUntil = new List<float>();

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f, SoundType.FX);
        }

        public void PlayOneShot(AudioClip clip, float volume, SoundType soundType, float pitch = 1f)
        {
            if (clip == null)
            {
                return;
            }

            int index = GetFreeSource();
            AudioSource source = sources[index];
            source.pitch = pitch;
            // The category volume goes on the source and the caller's volume is the one-shot
            // scale, so the two multiply: volume 0.5 with fxVolume 0.8 plays at 0.4.
            source.volume = GetVolume(soundType);
            source.PlayOneShot(clip, volume);
            // The end time is in unscaled seconds, so a paused game (time scale 0) still frees
            // sources. Pitch stretches playback: a 2 s clip at pitch 0.5 ends 4 s later, and at
            // pitch 2 it ends after 1 s. The 0.01 floor keeps pitch 0 from dividing by zero.
            busyUntil[index] = Time.unscaledTime + clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f);
        }

        /// <summary>
        /// Plays one clip of the list, picked at random.
        /// </summary>
        public void PlayRandomOneShot(AudioClip[] clips, float volume, SoundType soundType)
        {
            if (clips == null || clips.Length == 0)
            {
                return;
            }

            PlayOneShot(clips[Random.Range(0, clips.Length)], volume, soundType);
        }

        private float GetVolume(SoundType soundType)
        {
            switch (soundType)
            {
                case SoundType.Music:
                    return musicVolume;
                case SoundType.UI:
                    return uiVolume;
                case SoundType.Voice:
                    return voiceVolume;
                default:
                    return fxVolume;
            }
        }

        private int GetFreeSource()
        {
            int soonest = -1;
            for (int i = 0; i < sources.Count; i++)
            {
                if (sources[i] == null)
                {
                    sources[i] = CreateSource(i);
                    return i;
                }
                if (busyUntil[i] <= Time.unscaledTime)
                {
                    return i;
                }
                if (soonest < 0 || busyUntil[i] < busyUntil[soonest])
                {
                    soonest = i;
                }
            }

            if (soonest >= 0 && sources.Count >= maxSources)
            {
                return soonest;
            }

            sources.Add(CreateSource(sources.Count));
            busyUntil.Add(0f);
            return sources.Count - 1;
        }

        private AudioSource CreateSource(int index)
        {
            GameObject child = new GameObject("OneShot " + index);
            child.transform.SetParent(transform, false);
            AudioSource source = child.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.loop = false;
            return source;
        }
    }
}
