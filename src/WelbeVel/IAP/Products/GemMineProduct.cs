/*
 * Buying restarts the gem mine. After forcing a protected-time refresh, it generates gems,
 * activates the mine and saves it, then resets and saves the mine treasure's timer.
 */
using UnityEngine;
using WelbeVel.IAP.Products;
using WelbeVel.TimeTools;

namespace WelbeVel.IAP.Products
{
    public class GemMineProduct : DefaultProduct
    {
        protected override void ProductPurchase()
        {
            // Time is refreshed first, so the new mine state is based on current protected time.
            ProtectedTime.ForceTimeUpdate();

            Hub.GemMineSaveData data = Hub.GemMineSaveData.Load();

            data.GenerateGems(3, 5, true);
            data.SetActive(24);

            Hub.GemMineSaveData.Save(data);

            Hub.GemMineTreasureSaveData treasureData = Hub.GemMineTreasureSaveData.Load();

            treasureData.ResetTime();

            Hub.GemMineTreasureSaveData.Save(treasureData);
        }
    }
}
