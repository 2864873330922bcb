using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WelbeVel.UI;

namespace Host
{
    /// <summary>
    /// The first scene as Unity would load it, under its name: the StartMenu with the objects its
    /// Inspector fields name.
    /// Every object is built inactive and switched on at the end, so Awake runs once the scene is whole.
    /// </summary>
    public static class StartScene
    {
        public const int WhatsNewScreens = 3;
        public const string LanguageMenu = "Language";

        public static StartMenu Load()
        {
            SceneManager.LoadScene("StartMenu");
            GameObject root = new GameObject("StartMenu");
            root.SetActive(false);
            StartMenu menu = root.AddComponent<StartMenu>();

            menu.Continuebutton = Child(root, "ContinueButton").AddComponent<Button>();
            menu.NewGameWarning = Child(root, "NewGameWarning");
            menu.NewGameWarning.SetActive(false);
            menu.WatchTutorial = Child(root, "WatchTutorial");
            menu.WatchTutorial.SetActive(false);
            menu.NewMessageNotification = Child(root, "NewMessageNotification");
            menu.NewMessageNotification.SetActive(false);
            menu.NewMessageAmount = Child(menu.NewMessageNotification, "Amount").AddComponent<Text>();
            menu.WhatsNewMenuButton = Child(root, "WhatsNewButton").AddComponent<UIButton>();

            GameObject whatsNew = Child(root, "WhatsNewMenu");
            whatsNew.SetActive(false);
            menu.WhatsNewMenu = whatsNew.AddComponent<WhatsNewMenu>();
            menu.WhatsNewMenu.Screens = new GameObject[WhatsNewScreens];
            for (int i = 0; i < WhatsNewScreens; i++)
            {
                menu.WhatsNewMenu.Screens[i] = Child(whatsNew, "Screen" + i);
            }

            // The house-ad plugin's object, and the menus with the first-launch language popup.
            Child(root, "HouseAds").AddComponent<vg_interstitial>();
            GameObject menus = Child(root, "Menus");
            MenuManager menuManager = menus.AddComponent<MenuManager>();
            MenuInfo language = new MenuInfo();
            language.Name = LanguageMenu;
            GameObject languageMenu = new GameObject("LanguageMenu", typeof(RectTransform));
            languageMenu.transform.SetParent(menus.transform, false);
            language.MenuRect = (RectTransform)languageMenu.transform;
            menuManager.Menus = new MenuInfo[] { language };
            menus.AddComponent<ShowLanguagePopup>().MenuName = LanguageMenu;

            root.SetActive(true);
            return menu;
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
