/*
 * Two tweak modes with fixed values, Basic as 0 and Complex as 1.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public enum TweakMode34
    {
        Basic = 0,
        Complex = 1,
    }
}
