/*
 * Contract for a playable effect that exposes its GameObject, Transform and alive state, with
 * Play, Pause and Stop controls.
 */
using UnityEngine;

namespace WelbeVel.Effects.Api
{
    public interface IEffect
    {
        GameObject GameObject { get; }
        Transform Transform { get; }
        bool IsAlive { get; }

        void Play();
        void Pause();
        void Stop();
    }
}
