/*
 * Special-offer button that follows the garage menu's selected ship and loads that ship's IAP id.
 * It shows a reward bonus label when the ship's multiplier exceeds 1, and its timer text pairs a
 * localized prefix with the remaining time in red.
 */
using UnityEngine;
using WelbeVel.IAP.SpecialOffers.UI;
using UnityEngine.UI;
using WelbeVel.Garage;

public class IAPSpecialButton : IAPButtonSpecialOffer
{
    public GarageMenu GarageMenu;
    public GameObject RewardModifierObject;
    public Text RewardModifier;

    protected override void OnEnable()
    {
        base.OnEnable();

        if (GarageMenu != null)
        {
            // Subscribed only while enabled; OnDisable removes the handler again.
            GarageMenu.OnItemChanged += OnItemChanged;
            OnItemChanged();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (GarageMenu != null)
        {
            GarageMenu.OnItemChanged -= OnItemChanged;
        }
    }

    protected void OnItemChanged()
    {
        if (GarageMenu.CurrentItem != null)
        {
            SetProduct(GarageMenu.CurrentItem.PlayerShipData.IAPId);

            if (GarageMenu.CurrentItem.PlayerShipData.RewardMultiplier > 1)
            {
                RewardModifierObject.SetActive(true);
                // Example: a multiplier of 1.5 gives (1.5 - 1) * 100 = 50, shown as "+50%
                // REWARDS".
                float modifierPercent = (GarageMenu.CurrentItem.PlayerShipData.RewardMultiplier - 1) * 100;
                RewardModifier.text = ("+" + modifierPercent + "% REWARDS");
            }
            else
            {
                RewardModifierObject.SetActive(false);
            }
        }
    }

    protected override void SetTimeText(string time)
    {
        // Skipped when no timer label is assigned.
        if (TimerText != null)
        {
            TimerText.text = "<size=14>"+I2.Loc.ScriptLocalization.Get("IAP Screen/Special Offer Timer Text")+"</size><color=red> " + time + "</color>";
        }
    }
}
