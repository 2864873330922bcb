/*
 * Market sell settings reuse the buy-side fields and lookup unchanged.
 */
namespace WelbeVel.Hub
{
    using UnityEngine;

    public class MarketSellTab : MarketBuyTab
    {
    }
}
