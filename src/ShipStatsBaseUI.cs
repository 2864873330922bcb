/*
 * Shared base for bars that show one upgrade slot's stat on a ship. It combines the global stat
 * definition for SlotType, the ship's upgrade curve and its saved upgrade progress into a value,
 * writes the level and value text, and tweens three fill images. OnEnable subscribes to
 * Account.Instance.OnChanged and calls the OnAccountChanged hook at once; subclasses override that
 * hook to choose which ship to show and route it into UpdateSlider. Each bar keeps its tween, so a
 * new fill kills the running one first.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;

/// <summary>
/// Base class for UI sliders for upgrade slot type system
/// Base class instead of interface, because fuckking interface can't have fields
/// </summary>
public abstract class ShipStatsBaseUI : MonoBehaviour
{
    [Header("Ship Stats Base")]
    public Text Level;
    public Text BarValue;
    public Image Captain;
    public Image LevelSliderCurrent;
    public Image LevelSliderUpgrade;
    /// <summary>
    /// Number size of level text
    /// </summary>
    public int LevelNumberSize = 18;
    public UpgradeSlotType SlotType;

    public float FillDuration = 0.5f;
    public Ease Ease;

    protected Tweener _currentBarTween;
    protected Tweener _upgradeBarTween;
    protected Tweener _commanderTween;

    protected ShipStats shipStats;
    protected ShipStatistics shipStatistics;
    protected ShipUpgrade shipUpgrade;
    protected UpgradeSlotInfo shipStatsUpgrade;
    /// <summary>
    /// Cached in Awake and read by UpdateSlider, so refreshes depend on Awake having run.
    /// </summary>
    protected GlobalStats _globalStats;

    protected virtual void Awake()
    {
        if (LevelSliderCurrent != null)
            LevelSliderCurrent.fillAmount = 0;
        if (LevelSliderUpgrade != null)
            LevelSliderUpgrade.fillAmount = 0;

        _globalStats = Database.Instance.GlobalStats;
    }

    protected virtual void OnEnable()
    {
        Account.Instance.OnChanged += OnAccountChanged;
        OnAccountChanged();
    }

    protected virtual void OnDisable()
    {
        Account.Instance.OnChanged -= OnAccountChanged;
    }

    protected virtual void OnAccountChanged()
    {

    }

    public virtual void UpdateSlider(GaragePlayer garagePlayer)
    {
        if (garagePlayer != null)
        {
            UpdateSlider(garagePlayer.ShipSaveStats, garagePlayer.PlayerShipData);
        }
    }

    protected virtual void UpdateSlider(ShipStats shipStats, PlayerShipData playerShipData)
    {
        if (shipStats == null || playerShipData == null)
            return;

        shipStatistics = _globalStats.GetShipStats(this.SlotType);
        shipUpgrade = playerShipData.GetShipStats(this.SlotType);
        shipStatsUpgrade = shipStats.GetUpgrade(this.SlotType);

        float currentLevel = RewardManager.GetShipUpgrade(shipUpgrade, shipStatistics, shipStatsUpgrade.Level01);
        float commanderLevel = RewardManager.GetCommanderBoost(SlotType);

        int reducedCurrentLevel = Mathf.RoundToInt(currentLevel + commanderLevel);
        int maxLevel = Mathf.RoundToInt(RewardManager.GetShipUpgrade(shipUpgrade, shipStatistics, 1));
        if (Level != null && shipStats != null)
            Level.text = "LVL<Size=" + LevelNumberSize + ">" + (shipStats.GetUpgrade(SlotType).Level + 1) + "</size>";

        if (BarValue != null)
            BarValue.text = Mathf.RoundToInt(currentLevel) + " / " + maxLevel;

        // Fills are fractions of shipStatistics.Value: a current value of 30, a commander boost of
        // 5 and a Value of 100 give 0.3 and 0.35.
        SetCurrentLevelSlider(currentLevel / shipStatistics.Value);
        SetCommanderSlider((currentLevel + commanderLevel) / shipStatistics.Value);
    }

    public virtual void SetCurrentLevelSlider(float value)
    {
        if (_currentBarTween != null)
            _currentBarTween.Kill();

        value = Mathf.Clamp01(value);
        // The value is clamped to 0..1 first; SetUpdate(true) makes DOTween run on unscaled time,
        // so the bar still fills while the time scale is 0.
        _currentBarTween = LevelSliderCurrent.DOFillAmount(value, FillDuration).SetUpdate(true).SetEase(Ease);
    }

    public virtual void SetUpgradeLevel(int Level)
    {
        // Does nothing until UpdateSlider has set shipUpgrade and shipStatistics.
        if (shipUpgrade == null || shipStatistics == null)
            return;

        float value = 0;
        // Clamped to 0..4 and divided by 4, so level 3 asks the upgrade curve for 0.75 of its
        // range.
        Level = Mathf.Clamp(Level, 0, 4);
        value = RewardManager.GetShipUpgrade(shipUpgrade, shipStatistics, Level / 4f) / (shipStatistics != null ? shipStatistics.Value : 1f);

        if (_upgradeBarTween != null)
            _upgradeBarTween.Kill();

        _upgradeBarTween = LevelSliderUpgrade.DOFillAmount(value, 0.7f).SetUpdate(true).SetDelay(0.2f).SetEase(Ease);

    }

    protected virtual void SetCommanderSlider(float level)
    {
        if (_commanderTween != null)
            _commanderTween.Kill();

        _commanderTween = Captain.DOFillAmount(level, FillDuration).SetUpdate(true).SetEase(Ease);
    }
}
