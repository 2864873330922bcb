/*
 * Turns a pointer click into one MenuManager call chosen by Type. The UI click callback forwards
 * to a public parameterless overload, which other code can also call or override; the click does
 * nothing when no MenuManager exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace WelbeVel.UI
{
    /// <summary>
    /// A button that opens or closes MenuManager menus by name when clicked.
    /// </summary>
    public class MenuButton : MonoBehaviour, IPointerClickHandler
    {
        public enum ButtonType
        {
            OpenMenu,
            CloseMenu,
            CloseAllMenus,
            CloseCurrentMenu
        }

        [Header("Menu")]
        public ButtonType Type;
        [MenuName]
        public string MenuId;
        /// <summary>
        /// Read only by OpenMenu: hides the menu below until this one closes.
        /// </summary>
        public bool CloseParentMenu;
        /// <summary>
        /// Read only by OpenMenu; when false, the next menu opened closes this one.
        /// </summary>
        public bool SaveMenuToHistory = true;
        /// <summary>
        /// Read only by CloseAllMenus and CloseCurrentMenu; otherwise the startup menu stays open.
        /// </summary>
        public bool CloseStartupMenu;

        public void OnPointerClick(PointerEventData eventData)
        {
            OnPointerClick();
        }

        public virtual void OnPointerClick()
        {
            // Instance searches the scene when none is cached, so this is null only when no
            // manager is found.
            if (MenuManager.Instance == null)
                return;

            switch (Type)
            {
                case ButtonType.OpenMenu:
                    MenuManager.Instance.OpenMenu(MenuId, CloseParentMenu, SaveMenuToHistory);
                    break;
                case ButtonType.CloseMenu:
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
}
