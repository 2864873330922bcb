/*
 * Marks a field as holding a remote config key; it carries no data.
 */
using UnityEngine;

namespace WelbeVel.RemoteConfig
{
    public class RemoteConfigKeyAttribute : PropertyAttribute
    {
    }
}
