/*
 * Contract that exposes a UI prefab and the Transform of its object.
 */
using UnityEngine;

namespace WelbeVel.UI
{
    public interface IWorldUIObject
    {
        GameObject UIPrefab { get; }
        Transform ObjTransform { get; }
    }
}
