using UnityEngine;

namespace WelbeVel.UI
{
    /// <summary>
    /// Helpers for panels that open and close outside MenuManager's menu list.
    /// </summary>
    public static class MenuUtilitys
    {
        /// <summary>
        /// Shows or hides a panel and tells its IMenuOpen or IMenuClose components, as
        /// MenuManager does for its menus.
        /// </summary>
        public static void SetMenuActive(GameObject p_menu, bool p_active)
        {
            if (p_menu == null)
                return;

            p_menu.SetActive(p_active);
            if (p_active)
            {
                foreach (IMenuOpen menuOpen in p_menu.GetComponents<IMenuOpen>())
                {
                    menuOpen.MenuOpen();
                }
            }
            else
            {
                foreach (IMenuClose menuClose in p_menu.GetComponents<IMenuClose>())
                {
                    menuClose.MenuClose();
                }
            }
        }
    }
}
