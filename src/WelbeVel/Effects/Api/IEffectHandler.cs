/*
 * Contract for a handler with an integer ID that plays, pauses and stops effects, optionally at a
 * given position and rotation, and reports IsPlaying and CountAlive.
 */
using UnityEngine;

namespace WelbeVel.Effects.Api
{
    public interface IEffectHandler
    {
        int ID { get; }
        bool IsPlaying { get; }
        int CountAlive { get; }

        void Instantiation(int id);

        void Play();
        void Play(Vector3 position);
        void Play(Vector3 position, Quaternion rotation);

        void Pause();
        void Stop();
    }
}
