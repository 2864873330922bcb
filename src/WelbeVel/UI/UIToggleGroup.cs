using System;
using UnityEngine;

namespace WelbeVel.UI
{
    /// <summary>
    /// Radio group over UIButtons: clicking one selects it and deselects the others, and
    /// OnSelected reports its index.
    /// </summary>
    public class UIToggleGroup : MonoBehaviour
    {
        public UIButton[] UIButtons = new UIButton[0];
        public event Action<int> OnSelected;

        [SerializeField]
        protected int _selectedIndex;

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { SetSelection(value); }
        }

        protected virtual void Awake()
        {
            for (int i = 0; i < UIButtons.Length; i++)
            {
                int index = i;
                if (UIButtons[i] != null)
                {
                    UIButtons[i].onClick.AddListener(() => SetSelection(index));
                }
            }
            MarkSelected();
        }

        /// <summary>
        /// An index outside the buttons (e.g. -1 for "none") deselects every button and raises
        /// nothing.
        /// </summary>
        public void SetSelection(int index)
        {
            _selectedIndex = index;
            MarkSelected();

            if (index < 0 || index >= UIButtons.Length)
                return;

            if (OnSelected != null)
            {
                OnSelected(index);
            }
        }

        protected void MarkSelected()
        {
            for (int i = 0; i < UIButtons.Length; i++)
            {
                if (UIButtons[i] != null)
                {
                    UIButtons[i].Selected = i == _selectedIndex;
                }
            }
        }
    }
}
