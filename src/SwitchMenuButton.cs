/*
 * A menu button that can also choose a tab when it opens a menu. On OpenMenu it asks MenuManager
 * to open MenuId, and if the opened menu's rect has a UISwitchMenu, it passes SelectionIndex to
 * SetSelection; the close types go straight to MenuManager.
 */
using UnityEngine;
using WelbeVel.UI;

public class SwitchMenuButton : MenuButton
{
    /// <summary>
    /// SelectionIndex is used only when Type is OpenMenu.
    /// </summary>
    [Header("Switch Menu")]
    public int SelectionIndex;

    public override void OnPointerClick()
        {
            // Clicks do nothing until a MenuManager instance exists.
            if (MenuManager.Instance == null)
                return;

            switch (Type)
            {
                case ButtonType.OpenMenu:
                    MenuInfo mi = MenuManager.Instance.OpenMenu(MenuId, CloseParentMenu, SaveMenuToHistory);
                    // OpenMenu may return null or a MenuInfo without a rect; in either case no
                    // selection is set.
                    if (mi != null && mi.MenuRect != null)
                    {
                        UISwitchMenu switchmenu = mi.MenuRect.GetComponent<UISwitchMenu>();
                        if (switchmenu != null)
                        {
                            switchmenu.SetSelection(SelectionIndex);
                        }
                    }
                    break;
                case ButtonType.CloseMenu :
                    MenuManager.Instance.CloseMenu(MenuId);
                    break;
                case ButtonType.CloseAllMenus:
                    MenuManager.Instance.CloseAllMenus(CloseStartupMenu);
                    break;
                case ButtonType.CloseCurrentMenu:
                    MenuManager.Instance.CloseCurrentMenu(CloseStartupMenu);
                    break;
            }
        }
    }
