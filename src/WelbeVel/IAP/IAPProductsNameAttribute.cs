using UnityEngine;

namespace WelbeVel.IAP
{
    /// <summary>
    /// Draws a string (or each string of a list) as a popup of the product ids in IAPInfo.
    /// </summary>
    public class IAPProductsNameAttribute : PropertyAttribute
    {
    }
}
