/*
 * Drives the slide-out header that shows level, ship and first mate info. Start records the closed
 * position, fills the texts and publishes the level text and bar in static fields. While enabled,
 * it listens to account changes for ship, first mate, sail and gun, and language changes refresh
 * the same texts. OpenHeader and CloseHeader tween the panel, show or hide the close panel and
 * register or unregister priority 6 with EscapeHandler, so Escape closes the header when no lower
 * priority is registered.
 */
using UnityEngine;
using WelbeVel;
using DG.Tweening;
using UnityEngine.UI;
using WelbeVel.Garage;
using WelbeVel.Analytics;
using WelbeVel.UI;

/// <summary>
/// Header user interface class
/// </summary>
public class HeaderUI : MonoBehaviour
{
    [Header("Stats")]
    public Text TotalLevelText;
    /// <summary>
    /// Static copies let the static UpdateLevel and UpdateExp reach the widgets of the instance
    /// that ran Start last; before any Start they are null and both calls do nothing.
    /// </summary>
    private static Text staticLevelText;
    public Image TotalLevelImage;
    private static Image staticlevelImage;
    public Text ShipName;
    public Text StatBonusText;

    [Header("Commander")]
    public Text Description;
    public Text CommanderName;
    public Image CommanderImage;

    protected GaragePlayer _CurrentPlayer;

    protected GarageMenu _garageMenu;

    [Header("Tween")]
    public RectTransform HeaderTween;
    public GameObject HeaderContent;

    public GameObject ClosePanel;

    public float Duration = 0.5f;

    public Ease Ease;

    public Vector3 OpenLocation;

    [Space]
    public Transform Arrow;

    protected Vector3 CloseLocation;
    protected Tween tween;

    protected bool headerOpen;
    protected bool hasLoggedAnalytics;

    protected virtual void Awake()
    {
        EventManager.OnLanguageChanged += OnLanguageChanged;
        if (HeaderContent != null)
        {
            HeaderContent.SetActive(false);
        }
    }

    protected virtual void OnDestroy()
    {
        EventManager.OnLanguageChanged -= OnLanguageChanged;
    }

    protected virtual void Start()
    {
        // The panel's starting anchored position becomes the closed position, so the layout must
        // start in the closed state.
        CloseLocation = HeaderTween.anchoredPosition3D;

        _garageMenu = ItemSelect<GaragePlayer>.GetInstance("Shop") as GarageMenu;

        OnAccountChanged();

        staticlevelImage = TotalLevelImage;
        staticLevelText = TotalLevelText;
        // The account level is stored zero-based and shown one-based: Level 0 is displayed as "LVL
        // 1".
        UpdateLevel(Singleton<Account>.Instance.Level + 1);
        UpdateExp();
    }

    protected void OnEnable()
    {
        Singleton<Account>.Instance.CurrentShipId.OnChanged += OnAccountChanged;
        Singleton<Account>.Instance.CurrentCommandorIndex.OnChanged += OnAccountChanged;
        Singleton<Account>.Instance.CurrentSailUpgradeId.OnChanged += OnAccountChanged;
        Singleton<Account>.Instance.CurrentGunUpgradeId.OnChanged += OnAccountChanged;

        // The close panel is hidden on each enable; OpenHeader turns it on again.
        ClosePanel.SetActive(false);

        // The flag is read once per enable; ToggleHeader sets it when it logs the first toggle.
        hasLoggedAnalytics = PlayerPrefs.GetInt("HasLoggedHeaderToggle", 0) == 1;
    }

    protected void OnDisable()
    {
        Singleton<Account>.Instance.CurrentShipId.OnChanged -= OnAccountChanged;
        Singleton<Account>.Instance.CurrentCommandorIndex.OnChanged -= OnAccountChanged;
        Singleton<Account>.Instance.CurrentSailUpgradeId.OnChanged -= OnAccountChanged;
        Singleton<Account>.Instance.CurrentGunUpgradeId.OnChanged -= OnAccountChanged;

        if (_CurrentPlayer != null)
        {
            _CurrentPlayer.OnShipStatsChanged -= UpdateShipStats;
        }
    }

    protected virtual void OnAccountChanged()
    {
        SetCommanderStats();

        if (_CurrentPlayer != null)
        {
            _CurrentPlayer.OnShipStatsChanged -= UpdateShipStats;
        }
        UpdateShipStats();
    }

    protected virtual void OnLanguageChanged()
    {
        SetCommanderStats();
        UpdateShipStats();
    }

    protected int CalcBonusPercentage()
    {
        float _totalBonus = 0;

        var sail = Singleton<Database>.Instance.GetSailUpgrade(Singleton<Account>.Instance.CurrentSailUpgradeId.Property);
        if (sail != null)
        {
            _totalBonus += sail.GetAverageBoosts();
        }

        var gun = Singleton<Database>.Instance.GetGunUpgrade(Singleton<Account>.Instance.CurrentGunUpgradeId.Property);
        if (gun != null)
        {
            _totalBonus += gun.GetAverageBoosts();
        }

        var commander = Singleton<Account>.Instance.CurrentCommander;
        if (commander != null)
        {
            _totalBonus += commander.GetAverageBoosts();
        }

        // Each source adds its average boost, and the sum is always divided by three, so a missing
        // part counts as zero. Example: sail 0.3, gun 0.15 and no first mate give 0.45 / 3 = 0.15,
        // returned as 15.
        return Mathf.RoundToInt(_totalBonus / 3 * 100);
    }

    protected void SetCommanderStats()
    {
        CommanderDataObject _commanderData = Singleton<Account>.Instance.CurrentCommander;

        if (_commanderData != null)
        {
            if (CommanderImage != null)
            {
                CommanderImage.sprite = _commanderData.Avatar;
                CommanderImage.color = Color.white;
            }

            if (Description != null)
            {
                Description.text = _commanderData.Description;
            }

            if (CommanderName != null)
            {
                CommanderName.text = _commanderData.Name;
            }
        }
        else // no commander equipped
        {
            if (CommanderImage != null)
            {
                CommanderImage.sprite = null;
                // With no first mate, the image is cleared and made fully transparent instead of
                // being hidden.
                CommanderImage.color = new Color(0, 0, 0, 0);
            }

            if (Description != null)
            {
                Description.text = I2.Loc.ScriptLocalization.Get("Header/No First Mate");
            }

            if (CommanderName != null)
            {
                CommanderName.text = string.Empty;
            }
        }

        if (StatBonusText != null)
        {
            // The bonus percentage is refreshed here, so any account or language change that calls
            // SetCommanderStats also updates it.
            StatBonusText.text = CalcBonusPercentage() + "%";
        }
    }

    protected void UpdateShipStats()
    {
        ShipStats data = Singleton<Account>.Instance.CurrentShipSaveData;
        PlayerShipData currentShip = Singleton<Account>.Instance.CurrentPlayerShipData;

        if (ShipName != null && currentShip != null)
        {
            ShipName.text = currentShip.UIFriendlyName;
        }
    }

    public static void UpdateLevel(int level)
    {
        if (staticLevelText != null)
        {
            staticLevelText.text = "LVL " + level;
        }
    }

    public static void UpdateExp()
    {
        if (staticlevelImage != null)
        {
            // The bar eases to the fill fraction for the current level and experience over 0.6
            // seconds instead of jumping.
            staticlevelImage.DOFillAmount(RewardManager.GetExperienceFillAmount(Singleton<Account>.Instance.Level, Singleton<Account>.Instance.Experience), 0.6f);
        }

    }

    public void ToggleHeader()
    {
        if (headerOpen)
        {
            CloseHeader();
        }
        else
        {
            OpenHeader();
        }
        // The flag is stored in PlayerPrefs, so the analytics event is sent only on the first open
        // across sessions.
        if (headerOpen && !hasLoggedAnalytics)
        {
            PlayerPrefs.SetInt("HasLoggedHeaderToggle", 1);
            hasLoggedAnalytics = true;
            AnalyticsManager.CreateEvent("Header", "First time toggle");
        }
    }

    /// <summary>
    /// Opens the header
    /// </summary>
    public void OpenHeader()
    {
        // Returning early while open keeps priority 6 from being registered twice, which
        // EscapeHandler would reject with an error.
        if (headerOpen)
        {
            return;
        }

        if (tween != null)
        {
            // Killing the running tween stops an unfinished close from fighting the new open over
            // the panel position.
            tween.Kill();
        }

        if (HeaderContent != null)
        {
            HeaderContent.SetActive(true);
        }
        // SetUpdate(true) makes the tween ignore Time.timeScale, so the header still moves while
        // the game is paused.
        tween = HeaderTween.DOAnchorPos3D(OpenLocation, Duration).SetEase(Ease).SetUpdate(true);
        ClosePanel.SetActive(true);
        headerOpen = true;

        if (Arrow != null)
        {
            Arrow.transform.eulerAngles = new Vector3(0, 0, 180);
        }
        // EscapeHandler runs the registered callback with the lowest priority, so Escape closes
        // the header only while nothing below 6 is registered.
        EscapeHandler.Instance.Register(6, CloseHeader);
    }

    /// <summary>
    /// Closes the header
    /// </summary>
    public void CloseHeader()
    {
        if (!headerOpen)
        {
            return;
        }

        if (tween != null)
        {
            tween.Kill();
        }

        // The content is deactivated only when the slide finishes, so it stays visible while
        // moving away.
        tween = HeaderTween.DOAnchorPos3D(CloseLocation, Duration).SetEase(Ease).SetUpdate(true).OnComplete(delegate
        {
            HeaderContent.SetActive(false);
        });
        ClosePanel.SetActive(false);
        headerOpen = false;

        if (Arrow != null)
        {
            Arrow.transform.eulerAngles = new Vector3(0, 0, 0);
        }
        EscapeHandler.Instance.UnRegister(6);
    }

}
