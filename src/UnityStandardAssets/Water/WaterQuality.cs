/*
 * High is declared first, but the values run upward from Low, which is 0 and so the type's default
 * value.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
    public enum WaterQuality
    {
        High = 2,
        Medium = 1,
        Low = 0
    }
}
