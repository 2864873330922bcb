/*
 * Stat bar tied to a GarageMenu's selected ship: it refreshes when the selection or the account
 * changes, follows the selected ship's OnShipStatsChanged, and opens the upgrade menu when its
 * button is pressed for an unlocked ship.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.UI;
using WelbeVel.Garage;

/// <summary>
/// Ship stats in a garage menu
/// </summary>
public class ShipStatsUI : ShipStatsBaseUI
{
    [Header("Ship Stats UI")]
    public GarageMenu GarageMenu;
    public UIButton Button;
    [MenuName, Space]
    public string UpgradeMenu;

    protected GaragePlayer _garagePlayer;

    protected override void Awake()
    {
        base.Awake();
        if (Button != null)
            Button.onClick.AddListener(OnClick);
    }

    protected void OnClick()
    {
        if (GarageMenu == null || GarageMenu.CurrentItem == null)
            return;

        ShipStats shipStats = GarageMenu.CurrentItem.ShipSaveStats;

        // Locked ships, or ones without save stats, ignore the click.
        if (shipStats != null && shipStats.Unlocked)
        {
            MenuManager.Instance.OpenMenu(UpgradeMenu, false, true);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (GarageMenu != null)
        {
            GarageMenu.OnItemChanged += OnItemChanged;
            // Refreshes at once so the bar matches the current selection on enable.
            OnItemChanged();
        }
        OnAccountChanged();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (GarageMenu != null)
            GarageMenu.OnItemChanged -= OnItemChanged;

        if (_garagePlayer != null)
        {
            _garagePlayer.OnShipStatsChanged -= UpdateSlider;
            _garagePlayer = null;
        }
    }

    protected override void OnAccountChanged()
    {
        UpdateSlider(GarageMenu.CurrentItem);
    }

    protected virtual void UpdateSlider()
    {
        UpdateSlider(GarageMenu.CurrentItem);
    }

    public void OnItemChanged()
    {
        // With no selection, the bar and the subscription are left as they were.
        if (GarageMenu.CurrentItem == null)
            return;

        UpdateSlider(GarageMenu.CurrentItem);

        // Only one ship's OnShipStatsChanged is followed at a time: the previous one is unhooked
        // before the new selection is hooked, and OnDisable drops the last.
        if (_garagePlayer != GarageMenu.CurrentItem)
        {
            if (_garagePlayer != null)
            {
                _garagePlayer.OnShipStatsChanged -= UpdateSlider;
            }

            GarageMenu.CurrentItem.OnShipStatsChanged += UpdateSlider;
        }
        _garagePlayer = GarageMenu.CurrentItem;
    }
}
