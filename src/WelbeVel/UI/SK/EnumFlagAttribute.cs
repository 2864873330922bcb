using UnityEngine;

namespace WelbeVel.UI.SK
{
    /// <summary>
    /// Draws an enum field as a flags mask, so several values can be ticked at once.
    /// </summary>
    public class EnumFlagAttribute : PropertyAttribute
    {
    }
}
