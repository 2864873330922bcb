/*
 * Three flare styles numbered explicitly 0 to 2, so reordering members cannot change their
 * numbers.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public enum LensflareStyle34
    {
        Ghosting = 0,
        Anamorphic = 1,
        Combined = 2,
    }
}
