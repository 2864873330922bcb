/*
 * Offers a rewarded video that repairs the player's ship. Completing it logs the event, turns off
 * the pending advertisement, repairs and closes the menu; declining kills the player and closes
 * it.
 */
using UnityEngine;
using WelbeVel.UI;
using WelbeVel.Analytics;

public class EmergencyRepair : MonoBehaviour
{
    public void WatchAd()
    {
        AnalyticsManager.CreateEvent("VideoRewards", "Watch Endless Emergency Repair");

        VideoAdHandler.Instance.ShowRewardVideo(OnAdComplete);
    }

    void OnAdComplete()
    {
        AnalyticsManager.CreateEvent("VideoRewards", "Complete Endless Emergency Repair");

        WelbeVel.Singleton<LoadInScenes>.Instance.ShowAdvertisement = false;
        EventManager.EmergencyRepairShip();
        MenuManager.Instance.CloseMenu("EmergencyRepair");
    }

    public void Close()
    {
        EventManager.PlayerKilled();
        MenuManager.Instance.CloseMenu("EmergencyRepair");
    }
}
