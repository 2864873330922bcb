/*
 * Keeps one page of Menus visible at a time, with buttons and pages paired by array position.
 * Awake hooks each button's click to its own index, and Start applies StartIndex only if nothing
 * was chosen earlier. ShowSelectedMenu combines the selected index with the _menusActive flag, so
 * hiding every page keeps the selection for when pages are shown again.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace WelbeVel.UI
{
    /// <summary>
    /// Tabs: one button per menu page. Selecting an index shows that page, hides the others,
    /// marks its button selected and raises OnIndexChanged.
    /// </summary>
    public class UISwitchMenu : MonoBehaviour
    {
        [Serializable]
        public class IndexEvent : UnityEvent<int>
        {
        }

        public RectTransform[] Menus = new RectTransform[0];
        public UIButton[] Buttons = new UIButton[0];
        public int StartIndex;
        public IndexEvent OnIndexChanged = new IndexEvent();

        /// <summary>
        /// -1 means nothing is selected yet, which Start checks before applying StartIndex.
        /// </summary>
        protected int _selectedIndex = -1;
        protected bool _menusActive = true;

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            // Goes through SetSelection, so the range check applies and setting the current index
            // again still raises OnIndexChanged.
            set { SetSelection(value); }
        }

        protected virtual void Awake()
        {
            for (int i = 0; i < Buttons.Length; i++)
            {
                // A per-iteration copy, so each listener keeps its own index; capturing i would
                // make every button pass Buttons.Length.
                int index = i;
                if (Buttons[i] != null)
                {
                    Buttons[i].onClick.AddListener(() => SetSelection(index));
                }
            }
        }

        protected virtual void Start()
        {
            // A selection made before Start (e.g. by the button that opened the menu) is kept.
            if (_selectedIndex < 0)
            {
                SetSelection(StartIndex);
            }
        }

        public void SetSelection(int index)
        {
            // An index outside Menus, e.g. 3 with three pages, changes nothing, so buttons past
            // the last page never become selected.
            if (index < 0 || index >= Menus.Length)
                return;

            _selectedIndex = index;
            ShowSelectedMenu();
            for (int i = 0; i < Buttons.Length; i++)
            {
                if (Buttons[i] != null)
                {
                    Buttons[i].Selected = i == index;
                }
            }

            if (OnIndexChanged != null)
            {
                OnIndexChanged.Invoke(index);
            }
        }

        /// <summary>
        /// Hides every page, or shows the selected one again.
        /// </summary>
        public void SetMenusActive(bool active)
        {
            _menusActive = active;
            ShowSelectedMenu();
        }

        public void SetButtonsActive(bool active)
        {
            for (int i = 0; i < Buttons.Length; i++)
            {
                if (Buttons[i] != null)
                {
                    Buttons[i].gameObject.SetActive(active);
                }
            }
        }

        protected void ShowSelectedMenu()
        {
            for (int i = 0; i < Menus.Length; i++)
            {
                if (Menus[i] != null)
                {
                    // While _selectedIndex is -1 every page stays hidden.
                    Menus[i].gameObject.SetActive(_menusActive && i == _selectedIndex);
                }
            }
        }
    }
}
