/*
 * Contract for a pool of IPoolableItem. Instantiation takes the prefab, a capacity and a resizable
 * flag, and optionally a pool-as-parent flag and a debug flag. Pop hands out an item, optionally
 * placed at a position and rotation and marked handleAutomatic, and Push takes one back.
 */
using UnityEngine;

namespace WelbeVel.Pool.Api
{
    public interface IPool
    {
        int Count { get; }
        void Instantiation(IPoolableItem prefab, int capacity, bool resizable);
        void Instantiation(IPoolableItem prefab, int capacity, bool resizable, bool debugState);
        void Instantiation(IPoolableItem prefab, int capacity, bool resizable, bool usePoolAsParent, bool debugState);
        void SetDebug(bool debugState);

        IPoolableItem Pop();
        IPoolableItem Pop(bool handleAutomatic);
        IPoolableItem Pop(Vector3 position);
        IPoolableItem Pop(Vector3 position, bool handleAutomatic);
        IPoolableItem Pop(Vector3 position, Quaternion rotation);
        IPoolableItem Pop(Vector3 position, Quaternion rotation, bool handleAutomatic);

        void Push(IPoolableItem item);
    }
}
