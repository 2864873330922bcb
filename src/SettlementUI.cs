/*
 * Holds two quest list containers and sets the child switch menu's selection to zero whenever this
 * component is disabled.
 */
using UnityEngine;

public class SettlementUI : MonoBehaviour
{
    public RectTransform ActiveQuestsContent;
    public RectTransform QuestsContent;
    private WelbeVel.UI.UISwitchMenu menu;

    void Awake()
    {
        menu = GetComponentInChildren<WelbeVel.UI.UISwitchMenu>();
    }

    void OnDisable()
    {
        // The menu stays null if no child had one when Awake ran.
        if (menu != null)
        {
            menu.SetSelection(0);
        }
    }
}
