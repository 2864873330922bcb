/*
 * A Unity component whose per-frame Update hook has an empty body.
 */
using UnityEngine;
using WelbeVel.Utility;

namespace DestructionDerby.SpinTheWheel
{
    public class DailySpinTheWheelReward : MonoBehaviour
    {
        public void Update()
        {
        }
    }
}
