/*
 * Fills the popup for one currency grant: the label gets a plus sign and the amount, and the icon
 * gets the sprite set for that currency type. Either part is skipped if its reference is
 * unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    /// <summary>
    /// "You received" popup: shows the amount and the icon of the currency received.
    /// </summary>
    public class ReceivedCurrencyMessage : MonoBehaviour
    {
        public Text AmountText;
        public Image CurrencyIcon;
        public Sprite HardCurrencySprite;
        public Sprite SoftCurrencySprite;
        public Sprite IAPCurrencySprite;

        public void SetCurrency(CurrencyType currencyType, int amount)
        {
            if (AmountText != null)
            {
                // An amount of 250 shows as "+250".
                AmountText.text = "+" + amount;
            }
            if (CurrencyIcon != null)
            {
                // A currency type with no case here leaves the icon's current sprite in place.
                switch (currencyType)
                {
                    case CurrencyType.HardCurrency:
                        CurrencyIcon.sprite = HardCurrencySprite;
                        break;
                    case CurrencyType.SoftCurrency:
                        CurrencyIcon.sprite = SoftCurrencySprite;
                        break;
                    case CurrencyType.IAPCurrency:
                        CurrencyIcon.sprite = IAPCurrencySprite;
                        break;
                }
            }
        }
    }
}
