/*
 * Base for a shop row that can be bought, selected or locked behind a level. A page calls
 * SetItemInfo once, then SetPrice, SetLevel and SetButtonState to show one of three buttons. The
 * tier label is rebuilt on every language change while the object lives.
 */
namespace WelbeVel.Hub
{
    using UnityEngine.UI;
    using UnityEngine;
    using WelbeVel.UI;

    public abstract class BuySelectListItem : MonoBehaviour
    {
        #region Property

        protected bool _select = false;
        /// <summary>
        /// Setting Select also shows or hides SelectImage, so the highlight follows the stored
        /// flag.
        /// </summary>
        public bool Select
        {
            get { return _select; }
            set
            {
                if (SelectImage != null)
                {
                    SelectImage.gameObject.SetActive(value);
                }
                _select = value;
            }
        }
        public int price { get; protected set; }

        #endregion Property

        #region Variables

        public Image SelectImage;

        [Header("Buttons")]
        public UIButton BuyButton;

        public UIButton SelectButton;
        public UIButton LevelRequiredButton;

        protected int _index;
        protected MenuBaseData _menuData;
        protected object _item;
        /// <summary>
        /// -1 means no level has been set yet; OnLanguageChanged uses it to skip relabelling.
        /// </summary>
        protected int level = -1;

        #endregion Variables

        #region Core

        /// <summary>
        /// This subscription is paired with the removal in OnDestroy; an override that skips base
        /// loses that side of the pair.
        /// </summary>
        protected virtual void Awake()
        {
            EventManager.OnLanguageChanged += OnLanguageChanged;
        }

        protected virtual void OnDestroy()
        {
            EventManager.OnLanguageChanged -= OnLanguageChanged;
        }

        #endregion Core

        #region Method

        public virtual void SetItemInfo(int index, MenuBaseData menuData, object item)
        {
            _index = index;
            _menuData = menuData;
            _item = item;
        }

        public virtual void SetLevel(int _level)
        {
            level = _level;
            if (LevelRequiredButton != null && LevelRequiredButton.Text != null)
            {
                // For level 3 the label is the localized "General/Tier" text, a space, then "3".
                LevelRequiredButton.Text.text = I2.Loc.ScriptLocalization.Get("General/Tier") + " " + _level.ToString();
            }
        }

        public virtual void SetPrice(int value)
        {
            price = value;
            if (BuyButton != null && BuyButton.Text != null)
            {
                BuyButton.Text.text = value.ToString();
            }
        }

        /// <summary>
        /// Shows only the button whose state matches value and hides the other two; a value
        /// matching none of the three cases hides all of them.
        /// </summary>
        public virtual void SetButtonState(ActiveType value)
        {
            if (BuyButton != null)
            {
                BuyButton.gameObject.SetActive(value == ActiveType.Buy);
            }
            if (SelectButton != null)
            {
                SelectButton.gameObject.SetActive(value == ActiveType.Select);
            }
            if (LevelRequiredButton != null)
            {
                LevelRequiredButton.gameObject.SetActive(value == ActiveType.LevelRequired);
            }
        }

        protected virtual void OnLanguageChanged()
        {
            if (level != -1)
            {
                SetLevel(level);
            }
        }

        #endregion Method
    }
}
