using System;
using UnityEngine;

namespace WelbeVel.Tools
{
    /// <summary>
    /// A currency wallet. Adding raises OnChanged and OnAddCurrencyFx, spending raises OnChanged and
    /// OnRemoveCurrencyFx; a purchase that can't be paid changes nothing, raises OutOfCurrency and
    /// returns false. The fx events carry (amount, spawn at worldPos, worldPos).
    /// </summary>
    [Serializable]
    public class CurrencyProperty : ObservableProperty<int>
    {
        /// <summary>
        /// Raised when a purchase is refused for lack of money.
        /// </summary>
        public Action OutOfCurrency;

        public Action<int, bool, Vector3> OnAddCurrencyFx;
        public Action<int, bool, Vector3> OnRemoveCurrencyFx;

        public CurrencyProperty()
        {
        }

        /// <summary>
        /// Sets the balance without raising any event (used while loading the profile).
        /// </summary>
        public int HardSetProperty
        {
            set { _property = value; }
        }

        public void AddCurrency(int amount)
        {
            AddCurrency(amount, false, Vector3.zero);
        }

        public void AddCurrency(int amount, Vector3 fxPos)
        {
            AddCurrency(amount, true, fxPos);
        }

        protected void AddCurrency(int amount, bool positionSpawn, Vector3 fxPos)
        {
            if (amount <= 0)
            {
                return;
            }

            Property = _property + amount;

            if (OnAddCurrencyFx != null)
            {
                OnAddCurrencyFx(amount, positionSpawn, fxPos);
            }
        }

        /// <summary>
        /// Takes the amount away; the balance never goes below zero.
        /// </summary>
        public void SubtractCurrency(int amount)
        {
            if (amount <= 0)
            {
                return;
            }

            Property = Mathf.Max(0, _property - amount);

            if (OnRemoveCurrencyFx != null)
            {
                OnRemoveCurrencyFx(amount, false, Vector3.zero);
            }
        }

        public bool PurchaseItem(int price)
        {
            return PurchaseItem(price, false, Vector3.zero);
        }

        public bool PurchaseItem(int price, Vector3 fxPos)
        {
            return PurchaseItem(price, true, fxPos);
        }

        protected bool PurchaseItem(int price, bool positionSpawn, Vector3 fxPos)
        {
            if (price < 0 || price > _property)
            {
                if (OutOfCurrency != null)
                {
                    OutOfCurrency();
                }
                return false;
            }

            Property = _property - price;

            if (OnRemoveCurrencyFx != null)
            {
                OnRemoveCurrencyFx(price, positionSpawn, fxPos);
            }
            return true;
        }

        /// <summary>
        /// Plays the fly-in effect for an amount that was added elsewhere (e.g. by a product).
        /// </summary>
        public void PlayCurrencyFx(int amount, Vector3 fxPos)
        {
            if (OnAddCurrencyFx != null)
            {
                OnAddCurrencyFx(amount, true, fxPos);
            }
        }
    }
}
