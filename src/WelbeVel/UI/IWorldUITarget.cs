/*
 * Contract with a single settable Transform named Target.
 */
using UnityEngine;

namespace WelbeVel.UI
{
    public interface IWorldUITarget
    {
        Transform Target { get; set; }
    }
}
