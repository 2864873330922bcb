using UnityEngine;

namespace WelbeVel.IAP
{
    /// <summary>
    /// Draws each string as a popup of the IAPProduct subtype names.
    /// </summary>
    public class IAPTypeAttribute : PropertyAttribute
    {
    }
}
