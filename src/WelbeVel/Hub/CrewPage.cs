/*
 * Tavern crew page where the player picks how many crew to recruit for the current ship and pays
 * hard currency for them. UpdateMenu looks up the ship's GaragePlayer through the "Shop"
 * GarageMenu and its crew cap. It then sends the current crew fraction into CrewAmmountChanged.
 * CrewAmmountChanged stops the slider from going below the crew already hired, works out the
 * recruit count, price and bonus, and fills in the labels. The recruit button spends the price,
 * adds the crew, saves the ship and refreshes the slider.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.UI;
using WelbeVel.Utility;
using WelbeVel.Garage;
using WelbeVel.Analytics;
using I2.Loc;

namespace WelbeVel.Hub {
    public class CrewPage : MonoBehaviour, IMenuData {
        protected MenuBaseData _menuData;
        #region Public Variables

        [Header("CrewPage")]
        public Text ReloadBonusText;
        public Text SpeedBonusText;
        public Text CrewAmmountText;
        public Slider CrewAmmountSlider;
        public Image CurrentFill;

        [Header("Button")]
        public UIButton RecruitButton;
        public Text RecruitAmmountText;

        #endregion Public Variables

        /// <summary>
        /// Crew still to hire at the slider's position. It is set by CrewAmmountChanged and read by
        /// the recruit button and the language refresh.
        /// </summary>
        protected int _recruitToAdd;
        protected int _recruitPrice;

        protected GaragePlayer _garagePlayer;

        /// <summary>
        /// Crew cap from the ship's Crew upgrade, rounded to a whole number but kept as a float so
        /// the crew divisions give fractions.
        /// </summary>
        protected float _maxCrew;
        #region Public Methods

        public MenuBaseData MenuData {

            get {
                return _menuData;
            }
            set {
                SetMenuData(value);
            }
        }
        protected virtual void Awake() {
            if(RecruitButton != null) {
                RecruitButton.onClick.AddListener(OnClickRecruitButton);

            }
            if(CrewAmmountSlider != null) {
                CrewAmmountSlider.onValueChanged.AddListener(CrewAmmountChanged);
            }
            EventManager.OnLanguageChanged += OnLanguageChanged;

        }
        private void OnDestroy() {
            EventManager.OnLanguageChanged -= OnLanguageChanged;
        }
        protected void OnEnable() {
            // Account changes such as a ship switch or a currency update redraw the page while it
            // is enabled. OnDisable removes the same handlers.
            Account.Instance.OnChanged += UpdateMenu;
            if(MenuData != null) {
                MenuData.OnDataChange += UpdateMenu;
                UpdateMenu();
            }
        }
        protected void OnDisable() {
            Account.Instance.OnChanged -= UpdateMenu;
            if(MenuData != null) {
                MenuData.OnDataChange -= UpdateMenu;
            }

        }

        protected virtual void SetMenuData(MenuBaseData menuData) {

            if(_menuData != menuData) {
                if(_menuData != null) {
                    _menuData.OnDataChange -= UpdateMenu;
                }
                // A disabled page does not subscribe here. OnEnable subscribes later if data is
                // set by then.
                if(isActiveAndEnabled) {
                    menuData.OnDataChange += UpdateMenu;
                }
            }
            _menuData = menuData;

            UpdateMenu();

        }

        protected void UpdateMenu() {
            if(_menuData == null) { return; }
            // Looks up the ship again on every update, so a change to the current ship id shows up
            // the next time the menu redraws.
            _garagePlayer = ((GarageMenu)ItemSelect<GaragePlayer>.GetInstance("Shop")).GetItem(Account.Instance.CurrentShipId.Property);

            _maxCrew = Mathf.RoundToInt(_garagePlayer.CalcUpgrade(UpgradeSlotType.Crew));

            // Slider position for the crew already hired. For example, 12 crew out of a cap of 40
            // gives 0.3.
            float ammount = _garagePlayer.ShipSaveStats.CurrentCrew / _maxCrew;
            CrewAmmountSlider.value = ammount;
            CrewAmmountChanged(ammount);
        }

        protected virtual void CrewAmmountChanged(float value) {
            float ammount = _garagePlayer.ShipSaveStats.CurrentCrew / _maxCrew;
            // The slider cannot go below the current crew, so no one can be removed. With a
            // current fraction of 0.3, a drag to 0.1 snaps back to 0.3, and a drag to 0.5 stays.
            CrewAmmountSlider.value = Mathf.Clamp(value, ammount, 1f);
            CurrentFill.fillAmount = ammount;
 
            float recruitAmmount = Mathf.RoundToInt(CrewAmmountSlider.value * _maxCrew);

            // Continuing the example, a slider at 0.5 with a cap of 40 rounds to 20 crew, so 20 -
            // 12 = 8 recruits.
            _recruitToAdd = Mathf.RoundToInt(recruitAmmount - _garagePlayer.ShipSaveStats.CurrentCrew);
     
            if(CrewAmmountText != null) {
                CrewAmmountText.text = recruitAmmount + " / " + _maxCrew;
            }

            if(RecruitAmmountText != null) {
                RecruitAmmountText.text = ScriptLocalization.Get("Hub/RECRUIT") + " + " + _recruitToAdd.ToString();
            }

            // The price depends on both the number of recruits and the menu's level.
            _recruitPrice = RewardManager.GetCrewPrice(_recruitToAdd, MenuData.GetLevel01());
            float bonus = RewardManager.GetCrewBonus(CrewAmmountSlider.value);

            if(ReloadBonusText != null) {
                // The reload and speed labels show the same bonus, scaled by 10. A bonus of 1.5
                // shows as 15%.
                ReloadBonusText.text = Mathf.RoundToInt(bonus * 10f) + "<size=25>%</size>";
            }

            if(SpeedBonusText != null) {
                SpeedBonusText.text = Mathf.RoundToInt(bonus * 10f) + "<size=25>%</size>";
            }


            if(RecruitButton != null) {
                // The button is disabled whenever the computed price is zero.
                RecruitButton.Interactable = _recruitPrice != 0;
                if(RecruitButton.Text != null) {
                    RecruitButton.Text.text = _recruitPrice.ToString();
                }
            }
        }
		/// <summary>
		/// Rebuilds only the recruit label in the new language, using the last computed recruit
		/// count, so the slider state is not recomputed.
		/// </summary>
		private void OnLanguageChanged() {
			if(RecruitAmmountText != null) {
				RecruitAmmountText.text = ScriptLocalization.Get("Hub/RECRUIT") + " + " + _recruitToAdd.ToString();
			}

		}
		protected virtual void OnClickRecruitButton() {
            if(_garagePlayer == null) { return; }

            // Takes the count before the purchase call, so the amount added is the one the price
            // was worked out for.
            int ammount = _recruitToAdd;
            if(Account.Instance.HardCurrencyProperty.PurchaseItem(_recruitPrice, RecruitButton.transform.position)) {
                _garagePlayer.ShipSaveStats.CurrentCrew += ammount;

                _garagePlayer.Save();
                // Feeds the new crew fraction back in. The clamp's lower bound moves up to it, so
                // the selected recruits drop to zero.
                CrewAmmountChanged(_garagePlayer.ShipSaveStats.CurrentCrew / _maxCrew);
                AnalyticsManager.CreateEvent("Tavern", "Bought Crew");
            }


        }

        #endregion Public Methods
    }
}
