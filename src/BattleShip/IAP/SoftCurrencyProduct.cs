/*
 * Defines a product carrying an inspector-set money Amount, with a purchase step that performs no
 * action.
 */
using UnityEngine;
using WelbeVel.IAP.Products;
using WelbeVel;

namespace BattleShip.IAP
{
    public class SoftCurrencyProduct : DefaultProduct
    {
        [Header("Money")]
        public int Amount;

        protected override void ProductPurchase()
        {
        }
    }
}
