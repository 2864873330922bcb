/*
 * Contract for a set of effect handlers keyed by integer id. Add, Remove and Clear manage the
 * entries, and the per-id Play, Pause, Stop and IsPlaying calls take the id that was given to Add.
 * PlayAll, PauseAll and StopAll take no id. The debug flag can be passed to Instantiation or set
 * later through SetDebug.
 */
using UnityEngine;

namespace WelbeVel.Effects.Api
{
    public interface IEffectHandlerCollection
    {
        int Count { get; }

        void Instantiation();
        void Instantiation(bool debugState);

        void Add(int id, IEffectHandler effectHandler);
        void Remove(int id);
        void Clear();

        bool IsPlaying(int id);

        void Play(int id);
        void Play(int id, Vector3 position);
        void Play(int id, Vector3 position, Quaternion rotation);

        void Pause(int id);
        void Stop(int id);

        void PlayAll();
        void PauseAll();
        void StopAll();

        void SetDebug(bool debugState);
    }
}
