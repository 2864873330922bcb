/*
 * Shop page listing buyable special powers from the database. It works like the ammo page: Init
 * caches global stats, and MenuUpdate refreshes only when a SpecialPowersTab is found. Each row
 * shows the owned count, in red at zero or below, and either a level requirement or a price.
 * Buying spends hard currency and adds one special power. Unlike the ammo page, it does not
 * override IgnoreCondition.
 */
using UnityEngine.UI;
using WelbeVel.Analytics;
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.Hub
{
    public class BuySpecialPowersPage : BuySelectListPage<SpecialPowerData>
    {
        public UpgradeListItem UpgradeListItem;

        /// <summary>
        /// Holds the SpecialPowersTab fetched in MenuUpdate; SetListdata reads each power's unlock
        /// price from it.
        /// </summary>
        protected SpecialPowersTab _ammoTab;
        protected GlobalStats _globalStats;

        public override string SaveID
        {
            get { return "BuyAmmoPage"; }
        }
        protected override BuySelectListItem ListItemPrefab
        {
            get { return UpgradeListItem; }
        }

        protected override List<SpecialPowerData> ShopList
        {
            get { return Singleton<Database>.Instance.SpecialPowers; }
        }

        protected override void Init()
        {
            _globalStats = Singleton<Database>.Instance.GlobalStats;
            base.Init();
        }

        protected override void MenuUpdate()
        {
            _ammoTab = MenuData.GetMenuTab<SpecialPowersTab>();
            if (_ammoTab != null)
            {
                // The base refresh runs only with the tab present, because SetListdata
                // dereferences _ammoTab.
                base.MenuUpdate();
            }
            else
            {
                Debug.LogError("AmmoTab is NULL");
            }
        }

        protected override void SetListdata(BuySelectListItem listItem, SpecialPowerData shopItem, int index)
        {
            UpgradeListItem upgradeListItem = (UpgradeListItem)listItem;
            upgradeListItem.SetIcon(shopItem.AmmoIcon);
            upgradeListItem.Select = false;
            upgradeListItem.SetName(shopItem.Name);
            upgradeListItem.SetDescription(shopItem.Description);
            upgradeListItem.Column2Title(I2.Loc.ScriptLocalization.Get("Hub/OWNED"));
            int amountCheck = Account.Instance.SpecialPowerAmounts.Property[shopItem.Type];
            
            // Owned counts of zero or below are wrapped in red color tags.
            if(amountCheck<= 0){ 

            upgradeListItem.SetItemDescription("<size=30><color=red>" + Account.Instance.SpecialPowerAmounts.Property[shopItem.Type].ToString() + "</color></size>");
            }
            else
            {
                  upgradeListItem.SetItemDescription("<size=30>" + Account.Instance.SpecialPowerAmounts.Property[shopItem.Type].ToString() + "</size>");

            }
            SpecialPowersTab.UnlockInfo unlockInfo = _ammoTab.GetFlagUnlockInfo(shopItem.Type);
            // A level lock is shown while ShopLvlRequired exceeds the menu level; the level passed
            // for display is ShopLvlRequired + 1.
            if (shopItem.ShopLvlRequired > MenuData.GetLevel())
            {
                upgradeListItem.SetLevel(shopItem.ShopLvlRequired + 1);
                upgradeListItem.SetButtonState(ActiveType.LevelRequired);
            }
            else
            {
                // Rounded product of unlock price, AmmoMaxPrice and the power's own price. For
                // example, 0.5 × 100 × 3 gives 150.
                upgradeListItem.SetPrice(Mathf.RoundToInt(unlockInfo.Price * _globalStats.AmmoMaxPrice * shopItem.Price));
                upgradeListItem.SetButtonState(ActiveType.Buy);
            }
        }

        protected override void OnClickBuy(int index, BuySelectListItem listItem)
        {
            SpecialPowerData data = ShopList[index];
            // Nothing is granted or redrawn when PurchaseItem returns false.
            if (Account.Instance.HardCurrencyProperty.PurchaseItem(listItem.price, listItem.BuyButton.transform.position))
            {
                // Adds exactly one unit per purchase, then redraws only this row.
                Account.Instance.AddSpecialPower(data.Type,1);
                SetListdata(listItem, data, index);
                AnalyticsManager.CreateEvent("Bought SpecialPower", data.Type.ToString());
            }
        }
    }
}
