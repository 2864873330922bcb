using UnityEngine;
using WelbeVel.UI;

public class FactionToggle : MonoBehaviour
{
    #region Template Variables
    /// <summary>
    /// Reference to the switch menu
    /// </summary>
    private UISwitchMenu switchMenu;

    /// <summary>
    /// Determine whether it has attempted to initialise the values
    /// </summary>
    private bool hasInitialized;
    #endregion

    #region MonoBehaviour Functions
    void OnEnable()
    {
        if (this.switchMenu == null)
        {
            this.switchMenu = this.GetComponent<UISwitchMenu>();
        }
        // Clicks before the first OnEnable are ignored, so toggles set during setup raise no
        // event.
        this.hasInitialized = true;
    }
    #endregion

    #region Class Functions
    public void ChangeFaction(int faction)
    {
        if (!this.hasInitialized)
        {
            return;
        }
        EventManager.FactionChanged(faction);
    }
    #endregion
}
