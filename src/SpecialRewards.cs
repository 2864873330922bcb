/*
 * Shows a claimable special reward. Enabling the object builds the reward list from Type and wires
 * the claim button. Claiming grants the items, records the claim under saveID, starts the treasure
 * scene, and plays the opening animation once that scene has loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.MiniGames.Treasury;
using WelbeVel.UI;

public class SpecialRewards : MonoBehaviour
{
    public enum SpecialRewardType
    {
        None,
        LevelUpAndDailyRewards
    }

    public SpecialRewardType Type;
    public TreasuryItemsData Data;

    [Header("UI")]
    public UIButton ClaimButton;

    private List<TreasureItem> rewards;

    private TreasuryItemsData.TreasureInfo reward;

    string saveID;

    private void OnEnable()
    {
        ClaimButton.onClick.AddListener(GiveReward);
        // The rewards are rebuilt on every enable, so the values follow the account's current
        // level.
        SetSpecialReward();
    }

    private void OnDisable()
    {
        ClaimButton.onClick.RemoveListener(GiveReward);
    }

    /// <summary>
    /// Method allowing controller to create rewards based on selected enum.
    /// </summary>
    public void SetSpecialReward()
    {
        switch (Type)
        {
            case SpecialRewardType.None:
                break;
            case SpecialRewardType.LevelUpAndDailyRewards:
                // For the None type, saveID and rewards stay unset.
                saveID = "GemPerLevelRewards";
                rewards = new List<TreasureItem>();
                int levelMultiplier = RewardManager.GetGoldForLevel(Account.Instance.Level);
                // One gem box per five levels, counted from Level + 1: level 9 gives 10/5 = 2
                // boxes (1000 gems below), and level 3 gives floor(0.8) = 0.
                int boxReward = Mathf.FloorToInt((Account.Instance.Level + 1) / 5f);
                // This matches exact types only, so a subclass of GoldTreasure is not found. The
                // values are assigned on the Clone() results, not on the entries in Data.
                GoldTreasure gold = (GoldTreasure)Data.TreasuryItems.Find(x => x.GetType() == typeof(GoldTreasure)).Clone();
                GemTreasure gem = (GemTreasure)Data.TreasuryItems.Find(x => x.GetType() == typeof(GemTreasure)).Clone();
                gold.AssignValue(levelMultiplier);
                gem.AssignValue(boxReward * 500);
                rewards.Add(gold);
                rewards.Add(gem);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Method activated when player click "Confirm" button.
    /// </summary>
    private void GiveReward()
    {
        // The flag is written before granting, using the key chosen in SetSpecialReward.
        SecurePlayerPrefs.SetInt(saveID, 1);
        reward = new TreasuryItemsData.TreasureInfo();
        // Chest index 2 is passed on to the treasure animation through reward.
        reward.TreasureChestIndex = 2;

        for (int i = 0, count = rewards.Count; i < count; i++)
        {
            rewards[i].GetTreasury();
            rewards[i].DebugContent();
        }

        if (TreasureSceneLoaderUI.Instance != null)
        {
            TreasureSceneLoaderUI.Instance.LoadingFinish.AddListener(OnTreasureSceneLoadingFinish);
            TreasureSceneLoaderUI.Instance.LoadScene(); //Load Treasure Scene
        }
        // Deactivating triggers OnDisable, which unhooks the claim button.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Method to allow controller to play rewards animation.
    /// </summary>
    private void OnTreasureSceneLoadingFinish()
    {
        MenuManager.Instance.OpenMenu("OpenTreasureAnimation", false, true);
        // The handler removes itself, so a later load of the scene doesn't replay this animation.
        TreasureSceneLoaderUI.Instance.LoadingFinish.RemoveListener(OnTreasureSceneLoadingFinish);
        OpenTreasureAnimation.PlayTreasureAnim(reward, rewards, Data, null);
    }
}
