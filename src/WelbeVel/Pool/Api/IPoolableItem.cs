/*
 * Contract for pooled objects. Each one exposes its GameObject, Transform, owning IPool and state
 * flags, can be enabled, disabled or reset, and pairs a Ready method with an OnReady event.
 */
using System;
using UnityEngine;

namespace WelbeVel.Pool.Api
{
    public interface IPoolableItem
    {
        event Action OnReady;

        GameObject GameObject { get; }
        Transform Transform { get; }
        IPool Pool { get; }
        bool IsAutomatic { get; }
        bool IsEnabled { get; }
        bool IsAlive { get; }

        void SetAutomaticState(bool state, IPool pool);
        void ResetState();

        void Enable();
        void Disable();

        void Ready();
    }
}
