/*
 * Shows one upgrade slot of the ship selected in the garage as a bar row with a buy button.
 * OnEnable subscribes to garage item changes, toggle group selection and language changes, and
 * caches the shipyard stats for SlotType. OnItemChanged re-reads the current ship's level for this
 * slot and refreshes the bars and button. While this slot's toggle is selected, it previews the
 * next level through ShipStatsUI and CreateNewSet; the preview is reverted when the toggle is
 * deselected or the component is disabled. OnClick buys one level with hard currency, saves the
 * ship and refreshes.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Garage;
using WelbeVel.UI;
using WelbeVel.Analytics;

public class UpgradeItemUI : MonoBehaviour
{
    [Header("Upgrade UI")]
    public Image[] UpgradeBarImages;
    public Text[] UpgradeText;
    public Color LockedColor;
    public Color UnlockedColor;

    [Header("Button")]
    public UIButton UpradeButton;
    public GameObject GoldIcon;
    public GameObject MoneyIcon;

    [Header("Settings")]
    public UpgradeSlotType SlotType;

    public GarageMenu GarageMenu;

    [Header("ToggleGroup Settings")]
    public UIToggleGroup UIToggleGroup;
    public int ToggleGroupIndex;
    /// <summary>
    /// True while the next-level preview for this slot is applied, so it can be reverted exactly
    /// once.
    /// </summary>
    protected bool _wasSelected;

    [Space()]
    public ShipStatsUI ShipStatsUI;

    protected UpgradeSlotInfo _shipStats;
    protected PlayerShipData _playerShipData;
    protected WelbeVel.Hub.ShipyardStats _shipyardStats;
    protected GlobalStats _globalStats;
    protected GaragePlayer _garagePlayer;

    /// <summary>
    /// False when the ship's stat range for this slot has equal Min and Max.
    /// </summary>
    bool canUpgrade = true;

    protected void Awake()
    {
        if (UpradeButton != null)
        {   
            UpradeButton.onClick.AddListener(OnClick);
        }

        _globalStats = Singleton<Database>.Instance.GlobalStats;
    }

    protected void Start()
    {
        if (GarageMenu != null)
        {
            OnItemChanged();
        }
    }

    protected void OnEnable()
    {
        if (GarageMenu != null)
        {
            GarageMenu.OnItemChanged += OnItemChanged;
            if (GarageMenu.ShipyardData != null)
            {
                // Stays null when the garage has no shipyard data, which makes GetUpgradePrice
                // return 0.
                _shipyardStats = GarageMenu.ShipyardData.GetUpgrade(SlotType);
            }
        }

        if (UIToggleGroup != null)
        {
            UIToggleGroup.OnSelected += OnItemChanged;            
        }

        OnItemChanged();

        EventManager.OnLanguageChanged += SetButtonInfomation;
    }

    protected void OnDisable()
    {
        if (_garagePlayer != null)
        {
            _garagePlayer.OnShipStatsChanged -= OnItemChanged;
        }

        if (GarageMenu != null)
        {
            GarageMenu.OnItemChanged -= OnItemChanged;
        }

        if (UIToggleGroup != null)
        {
            UIToggleGroup.OnSelected -= OnItemChanged;
        }

        // Reverts the preview so a disabled slot leaves no pending next-level stats on the ship.
        if (_wasSelected && _shipStats != null)
        {
            GarageMenu.CurrentItem.CreateNewSet(SlotType, _shipStats.Level, false);
            ShipStatsUI.SetUpgradeLevel(0);
            _wasSelected = false;
        }

        EventManager.OnLanguageChanged -= SetButtonInfomation;
    }

    protected void OnDestroy()
    {
        if (GarageMenu != null)
        {
            GarageMenu.OnItemChanged -= OnItemChanged;
        }
    }

    protected void OnItemChanged(int index)
    {
        OnItemChanged();
    }

    protected void OnItemChanged()
    {
        if (GarageMenu == null || GarageMenu.CurrentItem == null)
        {
            return;
        }

        // Moves the stats-changed subscription to the newly current ship, so only one ship drives
        // this slot at a time.
        if (_garagePlayer != null)
        {
            _garagePlayer.OnShipStatsChanged -= OnItemChanged;
        }

        _garagePlayer = GarageMenu.CurrentItem;
        _garagePlayer.OnShipStatsChanged += OnItemChanged;
    
        _shipStats = GarageMenu.CurrentItem.ShipSaveStats.GetUpgrade(SlotType);
        _playerShipData = GarageMenu.CurrentItem.PlayerShipData;

        ShipUpgrade shipUpgrade = _playerShipData.GetShipStats(SlotType);
        canUpgrade = shipUpgrade.Min != shipUpgrade.Max;

        // The second argument selects the preview style of the bars when this slot's toggle is the
        // selected one.
        SetUILevel(_shipStats.Level, UIToggleGroup.SelectedIndex == ToggleGroupIndex);
        SetButtonInfomation();

        if (UIToggleGroup.SelectedIndex == ToggleGroupIndex)
        {
            Debug.Log("Set upgrade level for " + SlotType + " to level: " + _shipStats.Level);
            ShipStatsUI.SetUpgradeLevel(_shipStats.Level + 1);
            // Applies the next level as a preview set on the ship.
            GarageMenu.CurrentItem.CreateNewSet(SlotType, _shipStats.Level + 1, true);
            _wasSelected = true;
        }
        else if (_wasSelected)
        {
            Debug.Log("Was selected is true and setting empty data for " + SlotType);
            // Restores the set to the current level without the preview flag.
            GarageMenu.CurrentItem.CreateNewSet(SlotType, _shipStats.Level, false);
            ShipStatsUI.SetUpgradeLevel(0);
            _wasSelected = false;
        }
    }

    protected void OnClick()
    {
        // The level only rises if the currency purchase succeeds.
        if (canUpgrade && Singleton<Account>.Instance.HardCurrencyProperty.PurchaseItem(GetUpgradePrice(), this.transform.position))
        {
            _shipStats.Level++;
            GarageMenu.CurrentItem.Save();

            if(ShipStatsUI != null && GarageMenu.CurrentItem != null)
            {
                ShipStatsUI.UpdateSlider(GarageMenu.CurrentItem);
            }
            // Re-runs the refresh so the bars, price and preview move to the new level.
            OnItemChanged();
            AnalyticsManager.CreateEvent("Shipyard", "Upgrade " + SlotType + " on " + _playerShipData.UIFriendlyName);
        }
    }

    protected int GetUpgradePrice()
    {
        if (_shipyardStats == null)
        {
            return 0;
        }

        // Product of five cost factors times 3, rounded, e.g. 1 × 2 × 1.5 × 10 × 3 = 90. The
        // global factor depends on the current level, so the price changes after each purchase.
        return Mathf.RoundToInt(_globalStats.CombinedPurchaseCost * _playerShipData.UpgradeCost * _globalStats.GetGlobalUpgradeValues(_shipStats.Level) * _shipyardStats.Price * 3);
    }

    protected void SetButtonInfomation()
    {
        // A fixed stat range or the maximum level shows the localized full label and hides both
        // currency icons.
        if (!canUpgrade || _shipStats.Level == UpgradeSlotInfo.MaxLevel)
        {
            if (UpradeButton != null)
            {
                UpradeButton.Text.text = I2.Loc.ScriptLocalization.Get("Upgrade Menu/Full Label");
            }
            if (GoldIcon != null)
            {
                GoldIcon.SetActive(false);
            }
            if (MoneyIcon != null)
            {
                MoneyIcon.SetActive(false);
            }
        }
        else
        {
            if (UpradeButton != null)
            {
                UpradeButton.Text.text = GetUpgradePrice().ToString();
            }
            if (MoneyIcon != null)
            {
                MoneyIcon.SetActive(true);
            }
            if (GoldIcon != null)
            {
                GoldIcon.SetActive(true);
            }
        }
    }

    /// <summary>
    /// With active set, bars 0 to level are shown and bar level takes LockedColor as the next step,
    /// e.g. level 2 lights bars 0, 1 and 2 with bar 2 tinted. Without it, only bars below level are
    /// shown, e.g. bars 0 and 1.
    /// </summary>
    public void SetUILevel(int level, bool active)
    {
        for (int i = 0; i < UpgradeBarImages.Length; i++)
        {
            if (active)
            {
                UpgradeBarImages[i].gameObject.SetActive(i <= level);
                UpgradeBarImages[i].color = i == level ? LockedColor : UnlockedColor;
            }
            else
            {
                UpgradeBarImages[i].gameObject.SetActive(i < level);
                UpgradeBarImages[i].color = UnlockedColor;
            }
        }

        for (int i = 0; i < UpgradeText.Length; i++)
        {
            if (UpgradeText[i] == null)
            {
                continue;
            }
            if (active)
            {
                // Only the label at index level is shown, and only in the active style.
                UpgradeText[i].gameObject.SetActive(i == level);
            }
            else
            {
                UpgradeText[i].gameObject.SetActive(false);
            }
        }

        if(UpradeButton != null)
        {
            // The button is disabled once level equals the number of bars.
            UpradeButton.Interactable = level == UpgradeBarImages.Length ? false : true;
        }
    }
}
