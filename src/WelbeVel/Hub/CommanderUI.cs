using System;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.UI;

namespace WelbeVel.Hub
{
    /// <summary>
    ///  Initializes all UI elements of commander and takes events into account.
    /// </summary>
    public class CommanderUI : MonoBehaviour
    {
        /// <summary>
        /// enum for buttons
        /// </summary>
        protected enum ActiveType
        {
            None,
            Buy,
            Select,
            LevelRequired
        }

        public Text Name;
        public Image Avatar;
        public Text[] Perks;
        public Text Rank;
        public Image Selected;
        public Boost[] boost;

        /// <summary>
        /// reference for commander data
        /// </summary>
        protected CommanderDataObject _commanderDataObject;

        /// <summary>
        /// index of the current commander.
        /// </summary>
        protected int _commanderIndex;

        #region buttons
        [Header("Buttons")]
        /// <summary>
        /// use the hard currency (Gems)
        /// </summary>
        public UIButton HardCurrencyButton;

        /// <summary>
        /// select commander to start having boost from it.
        /// </summary>
        public UIButton SelectButton;
        public UIButton LevelRequiredButton;

        #endregion


        /// <summary>
        /// reference for the current menu.
        /// </summary>
        protected MenuBaseData _menuData;


        /// <summary>
        /// Initializes all buttons events and activates/deactivates them accordingly.
        /// shows the default active type button.
        /// </summary>
        protected virtual void Awake()
        {
            if (HardCurrencyButton != null)
                HardCurrencyButton.onClick.AddListener(PurchaseCommander);

            if (SelectButton != null)
                SelectButton.onClick.AddListener(OnSelect);

            ButtonActive(ActiveType.None);
            EventManager.OnLanguageChanged += OnLanguageChanged;
        }


        /// <summary>
        /// the events are unsubscribed from game events.
        /// </summary>
        private void OnDestroy()
        {
            EventManager.OnLanguageChanged -= OnLanguageChanged;
        }

        /// <summary>
        /// updates and changes all the commander level required button's texts.
        /// </summary>
        private void OnLanguageChanged()
        {
            // Skipped while the button is unassigned or no commander is set yet.
            if (LevelRequiredButton != null && LevelRequiredButton.Text != null && _commanderDataObject != null)
                LevelRequiredButton.Text.text =
                    I2.Loc.ScriptLocalization.Get("General/Tier") + " " + (_commanderDataObject.ShopLvlRequired + 1);

            SetItemDescription(boost);
        }

        /// <summary>
        /// subscribes to commander selection changes and refreshes the UI.
        /// </summary>
        protected void OnEnable()
        {
            Account.Instance.CurrentCommandorIndex.OnChanged += OnChanged;
            if (_menuData != null)
            {
                _menuData.OnDataChange -= OnChanged;
                _menuData.OnDataChange += OnChanged;
            }
            // Refreshes right away so the panel is current when shown, not only after the next
            // change.
            OnChanged();
        }

        protected void OnDisable()
        {
            Account.Instance.CurrentCommandorIndex.OnChanged -= OnChanged;
            if (_menuData != null)
                _menuData.OnDataChange -= OnChanged;
        }

        /// <summary>
        /// it works as initializer
        /// sets current commanders's UI elements.
        /// </summary>
        /// <param name="index">index of the commanders in Database commanders</param>
        /// <param name="menuData">menu data</param>
        public virtual void SetCommanderUI(int index, MenuBaseData menuData)
        {
            if (menuData == null)
                return;

            // Moves the subscription when the menu data changes, so OnChanged never stays attached
            // to two sources.
            if (_menuData == null)
            {
                _menuData = menuData;
                _menuData.OnDataChange += OnChanged;
            }
            else if (_menuData != menuData)
            {
                if (_menuData != null)
                    _menuData.OnDataChange -= OnChanged;

                _menuData = menuData;
                _menuData.OnDataChange += OnChanged;
            }

            // The index must be valid for Database.Commanders, or this throws before any state is
            // updated.
            _commanderDataObject = Database.Instance.Commanders[index];
            _commanderIndex = index;

            UpdateUI(index, menuData);
        }

        protected void SetItemDescription(Boost[] _boost)
        {
            if (Perks == null || _boost == null)
                return;

            boost = _boost;

            string perk = string.Empty;
            int perkNumber = 0;
            int perkTextIndex = 0;

            foreach (var boost in _boost)
            {
                if (boost.Value == 0)
                    continue;

                // Every three non-zero perks start the next Perks text. Extra perks pile into the
                // last text field.
                if (perkNumber > 2)
                {
                    perkNumber = 0;
                    perkTextIndex = Mathf.Min(perkTextIndex + 1, Perks.Length - 1);
                    perk = string.Empty;
                }

                perk += I2.Loc.ScriptLocalization.Get("Header/" + boost.Type.ToString()) + ": + " +
                        Mathf.RoundToInt(boost.Value * Database.Instance.GlobalStats.SailsUpgradeStrength) + "\n";

                Perks[perkTextIndex].text = perk;
                perkNumber++;
            }
        }

        /// <summary>
        /// updates all the commanders UI elements.
        /// </summary>
        /// <param name="index">index of the commanders in Database commanders</param>
        protected void UpdateUI(int index, MenuBaseData menuData)
        {
            if (Name != null)
                Name.text = _commanderDataObject.Name;

            if (Avatar != null)
                Avatar.sprite = _commanderDataObject.Avatar;

            if (Rank != null)
                Rank.text = (_commanderDataObject.Rank).ToString() + "%";

            if (Selected != null)
                Selected.gameObject.SetActive(Account.Instance.CurrentCommandorIndex.Property == _commanderIndex);

            SetItemDescription(_commanderDataObject.Boost);
            // Level lock takes priority. Only commanders that are both locked and above the menu
            // level show the tier button.
            if (menuData.GetLevel() < _commanderDataObject.ShopLvlRequired && _commanderDataObject.Locked)
            {
                if (LevelRequiredButton != null && LevelRequiredButton.Text != null)
                    LevelRequiredButton.Text.text = I2.Loc.ScriptLocalization.Get("General/Tier") + " " +
                                                    (_commanderDataObject.ShopLvlRequired + 1);

                ButtonActive(ActiveType.LevelRequired);
            }
            else if (Account.Instance.CommandorUnlocked(index) || !_commanderDataObject.Locked)
                ButtonActive(ActiveType.Select);
            else
            {
                if (HardCurrencyButton != null)
                {
                    if (HardCurrencyButton.Text != null)
                        HardCurrencyButton.Text.text =
                            RewardManager.GetCommanderPrice(_commanderDataObject.GetAverageBoosts() *
                                                            _commanderDataObject.Price).ToString();
                }

                ButtonActive(ActiveType.Buy);
            }
        }

        /// <summary>
        /// if the player bought the commander with gems, puchase item will be activated.
        /// </summary>
        protected void PurchaseCommander()
        {
            if (Account.Instance.HardCurrencyProperty.PurchaseItem(
                RewardManager.GetCommanderPrice(_commanderDataObject.GetAverageBoosts() * _commanderDataObject.Price),
                HardCurrencyButton.transform.position))
            {
                // Unlocked and selected only when PurchaseItem reports success.
                Account.Instance.UnlockCommandor(_commanderIndex);
                Account.Instance.CurrentCommandorIndex.Property = _commanderIndex;
            }
        }

        /// <summary>
        /// if the player selected the current commander, Currentcommander Index will be updated.
        /// </summary>
        protected void OnSelect()
        {
            Account.Instance.CurrentCommandorIndex.Property = _commanderIndex;
        }

        /// <summary>
        /// OnEnable event subscriber
        /// </summary>
        protected void OnChanged()
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null. A
            // stale callback then unsubscribes itself instead of touching destroyed UI.
            if (this == null || base.gameObject == null)
            {
                if (_menuData != null)
                    _menuData.OnDataChange -= OnChanged;

                return;
            }

            if (_commanderDataObject == null || _menuData == null)
                return;

            UpdateUI(_commanderIndex, _menuData);
        }

        /// <summary>
        /// activation of the buttons depends on ActiveType
        /// </summary>
        /// <param name="value"></param>
        protected void ButtonActive(ActiveType value)
        {
            if (HardCurrencyButton != null)
                HardCurrencyButton.gameObject.SetActive(value == ActiveType.Buy);

            if (SelectButton != null)
                SelectButton.gameObject.SetActive(value == ActiveType.Select);

            if (LevelRequiredButton != null)
                LevelRequiredButton.gameObject.SetActive(value == ActiveType.LevelRequired);
        }




        /// <summary>
        /// If the current commander's required level is levelier, clicking level button will be executed.
        /// </summary>
        public void OnLevelRequired()
        {
            HubEvents.OpenUpgradePage();
        }
    }
}
