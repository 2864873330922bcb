/*
 * Water variant that also listens for player registration while enabled and snaps to the new
 * target at once. The base class subscribes too, so both handlers run.
 */
using UnityEngine;

namespace WelbeVel.Water
{
    public class PlayerWater : Water
    {
        private void OnEnable()
        {
            EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
        }

        private void OnDisable()
        {
            EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
        }

        private void EventManager_OnRegisterPlayer(Transform item)
        {
            Target = item;

            if (Target != null)
            {
                transform.position = GetPointIndex(Target.position + offset);
            }
        }
    }
}
