/*
 * A view that shows one DailyCard per reward. SetRewards fills each card and hooks its click. A
 * click marks the reward claimed on the model and then grants currency or unlocks a ship.
 * UpdateView sets each card's state from the claimed flags and the current day. Model must be
 * assigned before UpdateView runs or any card is clicked.
 */
using UnityEngine;
using WelbeVel.UI;
using WelbeVel.Serialize;
using WelbeVel.GamerServices.DailyReward.Model;

namespace WelbeVel.GamerServices.DailyReward.View
{
    public class DailyRewardUI : MonoBehaviour, IDailyRewardView
    {
        #region reference fields
        /// <summary>
        /// Must have at least as many cards as there are rewards, since SetRewards indexes it by
        /// reward position.
        /// </summary>
        public DailyCard[] dailyCards;
        private IDailyRewardModel model;
        #endregion

        #region properties
        public IDailyRewardModel Model
        {
            get { return model; }
            set { model = value; }
        }
        
        #endregion

        #region  view methodes

        // Triggered from the model.
        public event System.Action<int> ClaimReward;
        public void SetRewards(RewardModel[] rewards)
        {
            for (int i = 0; i < rewards.Length; i++)
            {
                var reward = rewards[i];
                // Cards are numbered from 1, while the claim index stays 0-based.
                dailyCards[i].CardNumber = i + 1;            
                dailyCards[i].Titel = reward.Name;
                dailyCards[i].Ammount = reward.Amount;
                dailyCards[i].SetPageText();
                // A per-iteration copy, so each listener keeps its own index instead of the loop's
                // final value.
                int tempInt = i;
                // Each call adds another listener, so calling SetRewards twice makes a click run
                // twice.
                dailyCards[i].OnClick.AddListener(() => OnClick(tempInt, reward, dailyCards[tempInt].transform));
            }
        }

        public void OnClick(int index, RewardModel reward, Transform trans)
        {
            // ClaimReward raises OnRewardClaimed, so subscribed views refresh before the currency
            // below is added.
            model.ClaimReward(index);

            switch (reward.RewardType)
            {
                case RewardType.Money:
                    Account.Instance.HardCurrencyProperty.AddCurrency(reward.Amount, trans.position);           
                    break;
                case RewardType.Gold:
                    Account.Instance.IapCurrencyProperty.AddCurrency(reward.Amount, trans.position);
                    break;
                case RewardType.Ship1:
                    FreeShip1(reward.ShipName);
                    break;
                case RewardType.Gems:
                    // Gems go to the same currency as Gold; the effect starts from the card.
                    Account.Instance.IapCurrencyProperty.AddCurrency(reward.Amount, trans.position);
                    break;
            }
        }

        /// <summary>
        /// Stores default stats marked unlocked under the ship name plus "_Stats". If the "Shop"
        /// garage exists and lists that ship, it also marks the ship purchased there and refreshes
        /// that item.
        /// </summary>
        public void FreeShip1(string ShipName)
        {
            ShipStats stats  =ShipStats.CreateDefaultShipsStats(true);
            stats.Unlocked = true;
            SecurePlayerPrefs.SetString(ShipName + "_Stats", stats.XmlSerializeToString());

            var shop = (WelbeVel.Garage.GarageMenu)WelbeVel.Garage.ItemSelect<GaragePlayer>.GetInstance("Shop");
            if (shop != null)
            {
                int index = shop.Items.FindIndex(x => x.ShipID == ShipName);
                if (index != -1)
                {
                    shop.ItemPurchased(index);
                    shop.Items[index].ShipStatsChanged();//We fire this here otherwise it will not get unlocked since it firsts before the item's shipstatschanged event is assigned
                }
            }
        }


        // Triggered from the controller too.
        public void ShowAvailable()
        {
            UpdateView();
        }

        // Triggered from the model.
        public void UpdateView()
        {
            for (int i = 0; i < dailyCards.Length; i++)
            {
                // Example with CurrentDay 3, so index 2: claimed cards show Unlocked, unclaimed
                // cards 0 to 2 show Current, and cards 3 and up show Locked.
                int currentDayIndex  = model.CurrentDay - 1;
                dailyCards[i].Model = Model;
                if (model.RewardClaimed(i))
                {
                    dailyCards[i].SetButtonState(RewardState.Unlocked);
                }
                else if (currentDayIndex >= i)
                {
                    dailyCards[i].SetButtonState(RewardState.Current);
                }
                else
                {
                    dailyCards[i].SetButtonState(RewardState.Locked);
                }
            }
        }
        #endregion
    }
}
