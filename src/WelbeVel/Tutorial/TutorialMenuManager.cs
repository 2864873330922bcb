/*
 * Holds the tutorial menus, each a TutorialInfo with a Holder, an Id, a TimeScale and UnityEvents,
 * and opens or closes them by id or index. Awake registers one message window per MessageType and
 * hides every holder, and Start records the time scale and opens StartupMenu. Opening a menu makes
 * it current, activates its holder, fires its MenuOpen event and IMenuOpen.MenuOpen on holder
 * components, notifies OnMenuChanged and applies the menu's TimeScale. Closing fires the close
 * hooks and restores the recorded scale. A focus change opens OutOfFocusMenu unless the startup
 * menu is showing, and MessageBox fills a registered MessageMenu and opens its menu.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using WelbeVel.UI;
namespace WelbeVel.Tutorial
{
    /// <summary>
    /// Code based of MenuManager.cs.
    /// Used to initialize the tutorial menus.
    /// </summary>
    public class TutorialMenuManager : MonoBehaviour
    {
        #region Fields
        /// <summary>
        /// A menu's position here is the index used by OpenMenu(int) and by TutorialManager's
        /// chapter numbers.
        /// </summary>
        public TutorialInfo[] Menus;
        /// <summary>
        /// Receives the opened menu, or null after any close.
        /// </summary>
        public Action<TutorialInfo> OnMenuChanged;
        /// <summary>
        /// Set only in SetMenuState; opening makes a menu current, and closing or disabling it
        /// clears this.
        /// </summary>
        public TutorialInfo currentMenu;
        [TutorialName]
        public string StartupMenu;
        [TutorialName]
        public string OutOfFocusMenu;
        /// <summary>
        /// When true, focus changes open OutOfFocusMenu even while the startup menu is current.
        /// </summary>
        public bool IgnoreStartupMenu;

        /// <summary>
        /// Captured in Start; restored by every close and by OnDestroy.
        /// </summary>
        protected float resetTimeScale;

        /// <summary>
        /// Set in Start, so focus changes that arrive earlier do nothing.
        /// </summary>
        protected bool started;
        [NonSerialized]
        protected static TutorialMenuManager instance;

        /// <summary>
        /// One window per MessageType; the first menu in Menus with that type wins.
        /// </summary>
        protected Dictionary<MessageType, MessageWindowsInfo> messagesWindows = new Dictionary<MessageType, MessageWindowsInfo>();
        #endregion

        #region Properties
        public static TutorialMenuManager Instance
        {
            get
            {
                // Searches again when no manager has woken yet or the stored one was destroyed.
                if (instance == null)
                    instance = FindObjectOfType<TutorialMenuManager>();

                return instance;
            }
        }
        #endregion

        #region Methods
        protected virtual void Awake()
        {
            if (instance == null)
                instance = this;

            for (int i = 0; i < Menus.Length; i++)
            {
                TutorialInfo item = Menus[i];
                // Every entry needs a Holder here, because GetComponent runs before the null check
                // further down.
                MessageMenu messageMenu = item.Holder.GetComponent<MessageMenu>();
                if (messageMenu != null && !messagesWindows.ContainsKey(messageMenu.MessageType))
                {
                    MessageWindowsInfo messageWindowInfo = new MessageWindowsInfo();
                    messageWindowInfo.id = item.Id;
                    messageWindowInfo.messageMenu = messageMenu;

                    messagesWindows.Add(messageMenu.MessageType, messageWindowInfo);
                }

                // Starts with every holder hidden, so only menus opened later are visible.
                if(item.Holder != null)
                    item.Holder.gameObject.SetActive(false);
            }
        }

        protected virtual void Start()
        {
            started = true;
            resetTimeScale = Time.timeScale;

            // An empty StartupMenu makes OpenMenu(string) return null, so nothing opens.
            OpenMenu(StartupMenu, false, true);
        }

        protected virtual void OnApplicationFocus(bool focusStatus)
        {
            if (!started)
                return;

            // Leaves the startup menu alone while it is current, unless IgnoreStartupMenu is set;
            // an empty StartupMenu never matches.
            if (currentMenu != null && !IgnoreStartupMenu && StartupMenu != string.Empty && currentMenu.Id == StartupMenu)
            {
                return;
            }
            // FindIndex gives -1 when nothing matches, and OpenMenu(-1) returns null.
            int index = Array.FindIndex(Menus, m => m.Id == OutOfFocusMenu);
            OpenMenu(index);

            // OpenMenu skips the time scale when the menu is already current, so this reapplies
            // it; index 0 and -1 are excluded by the check.
            if (index > 0 && index < Menus.Length && Menus[index] != null)
            {
                EventManager.ChangeTimeScale(Menus[index].TimeScale, true);
            }
        }

        public virtual TutorialInfo GetTutorialInfo(string id)
        {
            if (Menus == null)
                return null;

            // Returns null when no menu has this id.
            return Array.Find(Menus, m => m.Id == id);
        }

        public virtual TutorialInfo OpenMenu(string id, bool closeParent = false, bool saveInHistory = true)
        {
            // An empty id opens nothing.
            if (id == string.Empty)
                return null;

            int index = Array.FindIndex(Menus, m => m.Id == id);
            return OpenMenu(index, closeParent, saveInHistory);
        }

        public virtual TutorialInfo OpenMenu(int index, bool closeParent = false, bool saveInHistory = true)
        {
            if (index < 0 || index >= Menus.Length)
                return null;

            // Opening the current menu again fires no events and leaves the time scale unchanged.
            if (currentMenu == Menus[index])
                return currentMenu;

            TutorialInfo menu = Menus[index];
            // Opening does not close the previous menu: only currentMenu moves, and the old holder
            // stays active unless a caller closes it.
            SetMenuState(menu, MenuState.Open);
            MenuChanged(menu);

            EventManager.ChangeTimeScale(menu.TimeScale, true);
            
            return menu;
        }

        public virtual void CloseMenu(string id)
        {
            if (id == string.Empty)
                return;

            // An unknown id gives -1, which the int overload ignores.
            CloseMenu(Array.FindIndex(Menus, m => m.Id == id));
        }

        public virtual void CloseMenu(int index)
        {
            if (index < 0 || index >= Menus.Length)
                return;

            TutorialInfo menu = Menus[index];

            menu.Holder.gameObject.SetActive(false);
            SetMenuState(menu, MenuState.Close);

            // Restores the recorded scale and reports null even when the closed menu was not
            // current.
            EventManager.ChangeTimeScale(resetTimeScale, true);
            MenuChanged(null);
        }

        public virtual void CloseCurrentMenu()
        {
            if (currentMenu != null)
                SetMenuState(currentMenu, MenuState.Close);
            EventManager.ChangeTimeScale(resetTimeScale, true);
            MenuChanged(null);
        }

        public virtual void CloseAllMenus()
        {
            // Reset before the null check, so the time scale is restored even without menus.
            EventManager.ChangeTimeScale(resetTimeScale, true);

            if (Menus == null)
                return;

            foreach (TutorialInfo menu in Menus)
            {
                // Fires the close hooks on every menu that has a holder, including menus that are
                // already closed.
                if (menu.Holder != null)
                    SetMenuState(menu, MenuState.Close);
            }

            MenuChanged(null);
        }

        public virtual void StartTutorial()
        {

        }

        public virtual void ContinueTutorial()
        {
            // Advances through TutorialManager's static event, not through this menu list.
            TutorialManager.NextChapter();
        }

        public virtual void TutorialComplete()
        {

        }

        public MessageMenu MessageBox(string message, MessageType messageType = MessageType.Default, Action onConformClick = null, Action onCancelClick = null)
        {
            return MessageBox(message, string.Empty, messageType, onConformClick, onCancelClick);
        }

        public virtual MessageMenu MessageBox(string message, string titel = "", MessageType messageType = MessageType.Default, Action onConformClick = null, Action onCancelClick = null)
        {
            // Returns null when Awake registered no window for this type.
            if (!messagesWindows.ContainsKey(messageType))
                return null;

            MessageWindowsInfo messageWindowsInfo = messagesWindows[messageType];

            // The window's menu id, text and callbacks are all set before it opens.
            messageWindowsInfo.messageMenu.MenuId = messageWindowsInfo.id;
            messageWindowsInfo.messageMenu.Message = message;
            messageWindowsInfo.messageMenu.Titel = titel;

            messageWindowsInfo.messageMenu.Initialize(onConformClick, onCancelClick);

            // If this menu is already current, OpenMenu returns early and the open hooks do not
            // fire again.
            OpenMenu(messageWindowsInfo.id);
            return messageWindowsInfo.messageMenu;
        }

        protected virtual void SetMenuState(TutorialInfo menu, MenuState menuState)
        {
            if (menu != null)
            {
                // The opened menu becomes current; closing or disabling the current menu leaves
                // none current, so it can be opened again.
                if (menuState == MenuState.Open)
                    currentMenu = menu;
                else if (currentMenu == menu)
                    currentMenu = null;
                menu.MenuState = menuState;
                switch (menuState)
                {
                    case MenuState.Close:
                        // On Close and Disable the UnityEvent fires before the holder is
                        // deactivated; on Open the holder is activated before it fires.
                        InvokeMenuState(menu.MenuClosed);
                        menu.Holder.gameObject.SetActive(false);

                        // Calls MenuClose by reflection on every component of the holder that
                        // implements IMenuClose.
                        FunctionCall<IMenuClose>(menu.Holder.gameObject, "MenuClose");
                        break;
                    case MenuState.Disable:
                        InvokeMenuState(menu.MenuDisable);
                        menu.Holder.gameObject.SetActive(false);

                        FunctionCall<IMenuDisable>(menu.Holder.gameObject, "MenuDisable");
                        break;
                    case MenuState.Open:
                        menu.Holder.gameObject.SetActive(true);
                        InvokeMenuState(menu.MenuOpen);

                        FunctionCall<IMenuOpen>(menu.Holder.gameObject, "MenuOpen");
                        break;
                }
            }
        }

        protected void InvokeMenuState(UnityEvent unityEvent)
        {
            if (unityEvent != null)
                unityEvent.Invoke();
        }

        protected void MenuChanged(TutorialInfo menu)
        {
            if (OnMenuChanged != null)
                OnMenuChanged(menu);
        }

        protected void FunctionCall<T>(GameObject menu, string methodName, object[] paratmeters = null) where T : class
        {
            // T is an interface here, so GetComponents collects every component that implements
            // it.
            var scripts = menu.GetComponents<T>();
            if (scripts == null)
                return;

            // Looked up once by name on T, then invoked on each component with paratmeters, which
            // is null when there are no arguments.
            MethodInfo methodInfo = typeof(T).GetMethod(methodName);
            foreach (T script in scripts)
            {
                if(scripts != null)
                    methodInfo.Invoke(script, paratmeters);
            }
        }

        protected virtual void OnDestroy()
        {
            // Keeps a time scale set by an open menu from outlasting this manager.
            EventManager.ChangeTimeScale(resetTimeScale, true);
        }
        #endregion

        /// <summary>
        /// Pairs a menu id with its MessageMenu, so MessageBox can fill the window and open it by
        /// id.
        /// </summary>
        protected class MessageWindowsInfo
        {
            public string id;
            public MessageMenu messageMenu;
        }
    }
}
