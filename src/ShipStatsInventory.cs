using UnityEngine;
using WelbeVel;
using WelbeVel.Garage;

/// <summary>
/// Shows stats for the account's current ship, not for the ship selected in the garage.
/// </summary>
public class ShipStatsInventory : ShipStatsBaseUI
{
    protected GarageMenu _garageMenu;
    /// <summary>
    /// Currently selected garage player
    /// </summary>
    protected GaragePlayer _CurrentGaragePlayer;

    protected virtual void Start()
    {
        // The garage is looked up by the name "Shop" in Start. Until it exists and has items,
        // OnAccountChanged returns early.
        _garageMenu = ItemSelect<GaragePlayer>.GetInstance("Shop") as GarageMenu;
        UpdateSlider();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (_CurrentGaragePlayer != null)
        {
            _CurrentGaragePlayer.OnShipStatsChanged -= UpdateSlider;
            _CurrentGaragePlayer = null;
        }
    }

    protected override void OnAccountChanged()
    {
        //this might cause errors if garage is created after, so watch out
        //this function was call before ui had initialized or when there were no items
        if (_garageMenu == null || _garageMenu.Items == null || _garageMenu.Items.Count == 0)
            return;

        GaragePlayer garagePlayer = _garageMenu.GetItem(Account.Instance.CurrentShipId.Property);
        UpdateSlider();

        // For the same player, the subscription is kept and only the slider is refreshed.
        if (garagePlayer == _CurrentGaragePlayer)
            return;

        if (_CurrentGaragePlayer != null)
        {
            _CurrentGaragePlayer.OnShipStatsChanged -= UpdateSlider;
        }
        // The old player is unsubscribed before the new one is hooked, so only one player's
        // changes drive the refresh.
        garagePlayer.OnShipStatsChanged += UpdateSlider;

        _CurrentGaragePlayer = garagePlayer;
    }

    protected virtual void UpdateSlider()
    {
        UpdateSlider(Account.Instance.CurrentShipSaveData, Account.Instance.CurrentPlayerShipData);
    }
}
