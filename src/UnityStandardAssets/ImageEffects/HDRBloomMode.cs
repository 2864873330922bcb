/*
 * Three-way setting with implicit values, Auto at 0, On at 1 and Off at 2.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public enum HDRBloomMode
    {
        Auto,
        On,
        Off
    }
}
