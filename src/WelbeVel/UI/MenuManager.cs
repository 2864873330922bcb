using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace WelbeVel.UI
{
    /// <summary>
    /// Opens and closes the scene's menus by name and keeps the history of open menus, so
    /// closing the current menu (or pressing Escape) steps back to the one before it. The
    /// startup menu stays at the bottom of the history. Pages that open inside a menu without
    /// being one of its menus (AddMenusToHistory) are stepped back through as well.
    /// </summary>
    public class MenuManager : MonoBehaviour
    {
        #region Fields
        public MenuInfo[] Menus = new MenuInfo[0];
        [MenuName]
        public string StartupMenu;
        /// <summary>
        /// Escape priority of stepping back; lower priorities (open popups) go first.
        /// </summary>
        public int EscapePriority = 10;

        public event Action<MenuInfo> OnMenuChanged;

        [NonSerialized]
        protected static MenuManager instance;

        /// <summary>
        /// Menus to open once their scene is loaded, keyed by scene name.
        /// </summary>
        protected static Dictionary<string, List<string>> s_menusToOpenInScene = new Dictionary<string, List<string>>();

        /// <summary>
        /// Open menus and pages, oldest first; the top one is stepped back from first.
        /// </summary>
        protected List<HistoryEntry> _history = new List<HistoryEntry>();
        protected Dictionary<MessageType, MessageWindowsInfo> messagesWindows = new Dictionary<MessageType, MessageWindowsInfo>();
        protected EscapeHandler _escapeHandler;
        protected bool _started;
        #endregion

        #region Properties
        public static MenuManager Instance
        {
            get
            {
                if (instance == null)
                    instance = FindObjectOfType<MenuManager>();

                return instance;
            }
        }

        /// <summary>
        /// The menu on top, or null when no menu is open.
        /// </summary>
        public MenuInfo CurrentMenu
        {
            get
            {
                for (int i = _history.Count - 1; i >= 0; i--)
                {
                    if (_history[i].Menu != null)
                        return _history[i].Menu;
                }
                return null;
            }
        }
        #endregion

        #region Unity
        protected virtual void Awake()
        {
            if (instance == null)
                instance = this;

            for (int i = 0; i < Menus.Length; i++)
            {
                MenuInfo item = Menus[i];
                if (item == null || item.MenuRect == null)
                    continue;

                // One message window per MessageType; the first menu of a type wins.
                MessageMenu messageMenu = item.MenuRect.GetComponent<MessageMenu>();
                if (messageMenu != null && !messagesWindows.ContainsKey(messageMenu.MessageType))
                {
                    MessageWindowsInfo messageWindowInfo = new MessageWindowsInfo();
                    messageWindowInfo.id = item.Name;
                    messageWindowInfo.messageMenu = messageMenu;
                    messagesWindows.Add(messageMenu.MessageType, messageWindowInfo);
                }

                // All menus start hidden; Start opens the startup menu.
                item.MenuRect.gameObject.SetActive(false);
                item.MenuState = MenuState.Close;
            }
        }

        protected virtual void Start()
        {
            _started = true;
            RegisterEscape();

            if (!string.IsNullOrEmpty(StartupMenu))
            {
                OpenMenu(StartupMenu);
            }
            OpenMenusInLoadedScenes();
        }

        protected virtual void OnEnable()
        {
            if (_started)
            {
                RegisterEscape();
            }
        }

        protected virtual void OnDisable()
        {
            if (_escapeHandler != null)
            {
                _escapeHandler.UnRegister(EscapePriority);
            }
            _escapeHandler = null;
        }

        protected virtual void Update()
        {
            if (s_menusToOpenInScene.Count > 0)
            {
                OpenMenusInLoadedScenes();
            }
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }
        #endregion

        #region Open
        public MenuInfo GetMenuInfo(string id)
        {
            if (Menus == null || string.IsNullOrEmpty(id))
                return null;

            return Array.Find(Menus, m => m != null && m.Name == id);
        }

        /// <summary>
        /// Opens a menu on top. closeParent hides the menu below, which opens again when this one
        /// closes. A menu opened with saveToHistory false is not returned to: the next menu opened
        /// closes it. Opening a menu that is already in the history steps back to it.
        /// </summary>
        public virtual MenuInfo OpenMenu(string id, bool closeParent = false, bool saveToHistory = true)
        {
            MenuInfo menu = GetMenuInfo(id);
            if (menu == null)
            {
                if (!string.IsNullOrEmpty(id))
                    Debug.LogWarning("Menu not found: " + id);
                return null;
            }

            int index = FindEntry(menu);
            if (index >= 0)
            {
                CloseEntriesAbove(index);
                _history[index].Saved = _history[index].Saved || saveToHistory;
                ShowCurrent();
                return menu;
            }

            // Menus not kept in the history close when another opens on top of them.
            for (int i = _history.Count - 1; i >= 0; i--)
            {
                if (!_history[i].Saved)
                {
                    CloseEntry(_history[i]);
                    _history.RemoveAt(i);
                }
            }

            if (closeParent)
            {
                MenuInfo parent = CurrentMenu;
                if (parent != null && parent.MenuState == MenuState.Open)
                {
                    SetMenuState(parent, MenuState.Close);
                }
            }

            HistoryEntry entry = new HistoryEntry();
            entry.Key = menu.Name;
            entry.Menu = menu;
            entry.Holder = menu.MenuRect;
            entry.Saved = saveToHistory;
            _history.Add(entry);

            SetMenuState(menu, MenuState.Open);
            EventManager.ChangeTimeScale(menu.TimeScale, true);
            MenuChanged(menu);
            return menu;
        }

        /// <summary>
        /// Queues a menu to open once the named scene is loaded (for example "Upgrades" in "GUI").
        /// </summary>
        public static void OpenMenuInScene(string menu, string scene)
        {
            List<string> menus;
            if (!s_menusToOpenInScene.TryGetValue(scene, out menus))
            {
                menus = new List<string>();
                s_menusToOpenInScene.Add(scene, menus);
            }
            if (!menus.Contains(menu))
            {
                menus.Add(menu);
            }
        }

        protected void OpenMenusInLoadedScenes()
        {
            List<string> scenes = new List<string>(s_menusToOpenInScene.Keys);
            foreach (string scene in scenes)
            {
                if (!SceneManager.GetSceneByName(scene).isLoaded)
                    continue;

                List<string> menus = s_menusToOpenInScene[scene];
                for (int i = menus.Count - 1; i >= 0; i--)
                {
                    if (GetMenuInfo(menus[i]) != null)
                    {
                        string menu = menus[i];
                        menus.RemoveAt(i);
                        OpenMenu(menu);
                    }
                }
                if (menus.Count == 0)
                {
                    s_menusToOpenInScene.Remove(scene);
                }
            }
        }
        #endregion

        #region Close
        /// <summary>
        /// Closes a menu or page by name. Closing the current menu steps back; a menu lower in
        /// the history is closed and taken out of it.
        /// </summary>
        public virtual void CloseMenu(string id)
        {
            if (string.IsNullOrEmpty(id))
                return;

            MenuInfo current = CurrentMenu;
            if (current != null && current.Name == id)
            {
                CloseCurrentMenu(true);
                return;
            }

            int index = _history.FindIndex(e => e.Key == id);
            if (index >= 0)
            {
                CloseEntry(_history[index]);
                _history.RemoveAt(index);
                return;
            }

            // A menu shown without the history (e.g. opened before Start) is still closed.
            MenuInfo menu = GetMenuInfo(id);
            if (menu != null && menu.MenuState == MenuState.Open)
            {
                SetMenuState(menu, MenuState.Close);
            }
        }

        /// <summary>
        /// Closes the current menu, with any page opened over it, and goes back to the menu
        /// before it. The startup menu stays open unless closeStartup is set.
        /// </summary>
        public virtual void CloseCurrentMenu(bool closeStartup = false)
        {
            MenuInfo current = CurrentMenu;
            if (current == null)
                return;

            if (!closeStartup && current.Name == StartupMenu)
                return;

            int index = FindEntry(current);
            CloseEntriesAbove(index);
            CloseEntry(_history[index]);
            _history.RemoveAt(index);

            ShowCurrent();
        }

        /// <summary>
        /// Closes every menu and page. Unless closeStartup is set, the startup menu is left (or
        /// opened again) as the only menu.
        /// </summary>
        public virtual void CloseAllMenus(bool closeStartup = false)
        {
            for (int i = _history.Count - 1; i >= 0; i--)
            {
                if (!closeStartup && _history[i].Menu != null && _history[i].Key == StartupMenu)
                    continue;

                CloseEntry(_history[i]);
                _history.RemoveAt(i);
            }

            if (Menus != null)
            {
                foreach (MenuInfo menu in Menus)
                {
                    if (menu == null || menu.MenuState != MenuState.Open)
                        continue;
                    if (!closeStartup && menu.Name == StartupMenu)
                        continue;

                    SetMenuState(menu, MenuState.Close);
                }
            }

            if (!closeStartup && !string.IsNullOrEmpty(StartupMenu) && CurrentMenu == null)
            {
                OpenMenu(StartupMenu);
                return;
            }
            ShowCurrent();
        }

        /// <summary>
        /// Escape: closes the page or menu on top, down to the startup menu.
        /// </summary>
        public virtual void StepBack()
        {
            if (_history.Count == 0)
                return;

            HistoryEntry top = _history[_history.Count - 1];
            if (top.Menu == null)
            {
                CloseEntry(top);
                _history.RemoveAt(_history.Count - 1);
                return;
            }
            CloseCurrentMenu(false);
        }
        #endregion

        #region History
        /// <summary>
        /// Puts a page that is not one of the menus on top of the history under a key, so Escape
        /// and CloseMenu(key) close it.
        /// </summary>
        public void AddMenusToHistory(Transform menu, string key)
        {
            if (_history.Exists(e => e.Key == key && e.Holder == menu))
                return;

            HistoryEntry entry = new HistoryEntry();
            entry.Key = key;
            entry.Holder = menu;
            entry.Saved = true;
            _history.Add(entry);
        }

        /// <summary>
        /// Forgets the entries of a key without closing them.
        /// </summary>
        public void RemoveMenuFromHistory(string key)
        {
            _history.RemoveAll(e => e.Menu == null && e.Key == key);
        }

        /// <summary>
        /// Forgets the entries of a page without closing it.
        /// </summary>
        public void RemoveMenuFromHistory(Transform menu)
        {
            _history.RemoveAll(e => e.Menu == null && e.Holder == menu);
        }

        protected int FindEntry(MenuInfo menu)
        {
            return _history.FindIndex(e => e.Menu == menu);
        }

        protected void CloseEntriesAbove(int index)
        {
            for (int i = _history.Count - 1; i > index; i--)
            {
                CloseEntry(_history[i]);
                _history.RemoveAt(i);
            }
        }

        protected void CloseEntry(HistoryEntry entry)
        {
            if (entry.Menu != null)
            {
                if (entry.Menu.MenuState == MenuState.Open)
                    SetMenuState(entry.Menu, MenuState.Close);
            }
            else if (entry.Holder != null)
            {
                MenuUtilitys.SetMenuActive(entry.Holder.gameObject, false);
            }
        }

        /// <summary>
        /// Shows the menu now on top again (it may have been hidden by closeParent), applies its
        /// time scale and reports it.
        /// </summary>
        protected void ShowCurrent()
        {
            MenuInfo current = CurrentMenu;
            if (current == null)
                return;

            if (current.MenuState != MenuState.Open)
            {
                SetMenuState(current, MenuState.Open);
            }
            EventManager.ChangeTimeScale(current.TimeScale, true);
            MenuChanged(current);
        }
        #endregion

        #region Message
        public MessageMenu MessageBox(string message, MessageType messageType = MessageType.Default, Action onConformClick = null, Action onCancelClick = null)
        {
            return MessageBox(message, string.Empty, messageType, onConformClick, onCancelClick);
        }

        /// <summary>
        /// Fills in the message window of the type and opens it on top; null when the scene has
        /// no window of that type.
        /// </summary>
        public virtual MessageMenu MessageBox(string message, string titel, MessageType messageType, Action onConformClick, Action onCancelClick = null)
        {
            MessageWindowsInfo messageWindowsInfo;
            if (!messagesWindows.TryGetValue(messageType, out messageWindowsInfo))
                return null;

            MessageMenu messageMenu = messageWindowsInfo.messageMenu;
            messageMenu.MenuId = messageWindowsInfo.id;
            messageMenu.Message = message;
            messageMenu.Titel = titel;
            messageMenu.Initialize(onConformClick, onCancelClick);

            OpenMenu(messageWindowsInfo.id, false, true);
            return messageMenu;
        }
        #endregion

        #region State
        protected virtual void SetMenuState(MenuInfo menu, MenuState menuState)
        {
            menu.MenuState = menuState;
            GameObject holder = menu.MenuRect != null ? menu.MenuRect.gameObject : null;
            switch (menuState)
            {
                case MenuState.Close:
                    InvokeMenuState(menu.MenuClosed);
                    if (holder != null)
                    {
                        holder.SetActive(false);
                        foreach (IMenuClose menuClose in holder.GetComponents<IMenuClose>())
                            menuClose.MenuClose();
                    }
                    break;
                case MenuState.Disable:
                    InvokeMenuState(menu.MenuDisable);
                    if (holder != null)
                    {
                        holder.SetActive(false);
                        foreach (IMenuDisable menuDisable in holder.GetComponents<IMenuDisable>())
                            menuDisable.MenuDisable();
                    }
                    break;
                case MenuState.Open:
                    // The holder is active before the open events, so listeners get an active
                    // object.
                    if (holder != null)
                        holder.SetActive(true);
                    InvokeMenuState(menu.MenuOpen);
                    if (holder != null)
                    {
                        foreach (IMenuOpen menuOpen in holder.GetComponents<IMenuOpen>())
                            menuOpen.MenuOpen();
                    }
                    break;
            }
        }

        protected void InvokeMenuState(UnityEngine.Events.UnityEvent unityEvent)
        {
            if (unityEvent != null)
                unityEvent.Invoke();
        }

        protected void MenuChanged(MenuInfo menu)
        {
            if (OnMenuChanged != null && menu != null)
                OnMenuChanged(menu);
        }

        protected void RegisterEscape()
        {
            if (_escapeHandler != null)
                return;

            _escapeHandler = EscapeHandler.Instance;
            _escapeHandler.Register(EscapePriority, StepBack);
        }
        #endregion

        protected class HistoryEntry
        {
            public string Key;
            public Transform Holder;
            public MenuInfo Menu;
            public bool Saved;
        }

        protected class MessageWindowsInfo
        {
            public string id;
            public MessageMenu messageMenu;
        }
    }
}
