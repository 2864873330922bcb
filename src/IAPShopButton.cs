/*
 * Shows or hides a ship-purchase button for whichever ship the garage menu has selected. On each
 * selection change it moves its stats subscription to the new ship and loads that ship's IAP id
 * into itself and an optional currency button. It then recomputes visibility from purchase state,
 * unlock type and upgrade levels.
 */
using UnityEngine;
using WelbeVel.Garage;
using WelbeVel.IAP.SpecialOffers.UI;
using WelbeVel.IAP.Products;
using WelbeVel;

public class IAPShopButton : IAPButtonSpecialOffer
{
    [Header("IAPShop")]
    public GarageMenu GarageMenu;
    public bool IAPOnly;

    protected GaragePlayer _currentItem;
    public ShipPack IAPCurrencyButton;

    protected override void Awake()
    {
        base.Awake();
        // Subscribed in Awake and removed in OnDestroy, so selection changes are tracked even
        // while the button is hidden.
        GarageMenu.OnItemChanged += OnItemChanged;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        GarageMenu.OnItemChanged -= OnItemChanged;
        if (_currentItem != null)
        {
            _currentItem.OnShipStatsChanged -= OnShipStatsChanged;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Re-applies the current selection each time the button is enabled.
        OnItemChanged();
    }

    public override void SetProduct(string id)
    {
        base.SetProduct(id);

        if (IAPCurrencyButton != null)
        {
            IAPCurrencyButton.SetProduct(id);
        }
    }

    public override void SetProduct(IAPProduct product)
    {
        base.SetProduct(product);

        if (IAPCurrencyButton != null)
        {
            IAPCurrencyButton.SetProduct(product);
        }
    }

    /// <summary>
    /// Returns true only when every upgrade slot is at MaxLevel; a ship with no upgrade slots
    /// counts as fully upgraded.
    /// </summary>
    protected bool IsFullyUpgraded()
    {
        ShipStats stats = GarageMenu.CurrentItem.ShipSaveStats;
        foreach (UpgradeSlotInfo info in stats.Upgrades)
        {
            if (info.Level < UpgradeSlotInfo.MaxLevel)
            {
                return false;
            }
        }
        return true;
    }

    protected void OnShipStatsChanged()
    {

        PlayerShipData playerShipData = GarageMenu.CurrentItem.PlayerShipData;

        bool purchased = true;
        if (IAPProduct != null)
        {
            // A ship counts as purchased if its product is marked purchased or its saved stats are
            // unlocked.
            purchased = IAPProduct.IsPurchased || GarageMenu.CurrentItem.ShipSaveStats.Unlocked;
        }
        else
        {
            purchased = GarageMenu.CurrentItem.ShipSaveStats.Unlocked;
        }
        
        // IAPOnly buttons appear only for IAP-only ships. The others appear only for non-IAP-only
        // ships that still have an upgrade below max. Both need an unpurchased ship and a
        // non-empty product id.
        if (IAPOnly)
        {
            gameObject.SetActive(!purchased && playerShipData.UnlockType == UnlockType.IAPOnly && ProductId != string.Empty);
        }
        else
        {
            gameObject.SetActive(!purchased && playerShipData.UnlockType != UnlockType.IAPOnly && !IsFullyUpgraded() && ProductId != string.Empty);
        }

        if (IAPCurrencyButton != null)
        {
            IAPCurrencyButton.gameObject.SetActive(!purchased && ProductId != string.Empty);
        }
    }

    protected void OnItemChanged()
    {
        if (_currentItem != null)
        {
            // Unsubscribing from the old ship first stops its stat changes from toggling this
            // button.
            _currentItem.OnShipStatsChanged -= OnShipStatsChanged;
        }

        if (GarageMenu.CurrentItem != null)
        {
            _currentItem = GarageMenu.CurrentItem;
            _currentItem.OnShipStatsChanged += OnShipStatsChanged;

            string productId = _currentItem.PlayerShipData.IAPId;
            SetProduct(productId);
            OnShipStatsChanged();
        }
    }
}
