using UnityEngine;

namespace WelbeVel.UI
{
    /// <summary>
    /// Marks a string field as a MenuManager menu id, drawn as a popup of the menus' names.
    /// </summary>
    public class MenuNameAttribute : PropertyAttribute
    {
    }
}
