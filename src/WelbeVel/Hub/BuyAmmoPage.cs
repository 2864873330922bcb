/*
 * Shop page listing buyable ammo types from the database's projectile list. Init caches global
 * stats before the base setup runs. MenuUpdate fetches the AmmoTab and runs the base refresh only
 * when the tab exists, since SetListdata reads unlock pricing from it. Each row shows the owned
 * count, in red when zero or less, and either a level requirement or a price. Buying spends hard
 * currency, adds one unit to the account and redraws that row.
 */
using UnityEngine.UI;
using WelbeVel.Analytics;
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.Hub
{
    public class BuyAmmoPage : BuySelectListPage<ProjectileData>
    {
        public UpgradeListItem UpgradeListItem;

        protected AmmoTab _ammoTab;
        protected GlobalStats _globalStats;

        public override string SaveID
        {
            get { return "BuyAmmoPage"; }
        }
        protected override BuySelectListItem ListItemPrefab
        {
            get { return UpgradeListItem; }
        }

        protected override List<ProjectileData> ShopList
        {
            get { return Singleton<Database>.Instance.Projectiles; }
        }

        protected override void Init()
        {
            // Assigned before base.Init so the stats are already available to anything the base
            // setup triggers.
            _globalStats = Singleton<Database>.Instance.GlobalStats;
            base.Init();
        }

        protected override void MenuUpdate()
        {
            _ammoTab = MenuData.GetMenuTab<AmmoTab>();
            if (_ammoTab != null)
            {
                // Without the tab the whole refresh is skipped, because SetListdata dereferences
                // _ammoTab.
                base.MenuUpdate();
            }
            else
            {
                Debug.LogError("AmmoTab is NULL");
            }
        }

        protected override void SetListdata(BuySelectListItem listItem, ProjectileData shopItem, int index)
        {
            UpgradeListItem upgradeListItem = (UpgradeListItem)listItem;
            upgradeListItem.SetIcon(shopItem.AmmoIcon);
            upgradeListItem.Select = false;
            upgradeListItem.SetName(shopItem.Name);
            upgradeListItem.SetDescription(shopItem.Description);
            upgradeListItem.Column2Title(I2.Loc.ScriptLocalization.Get("Hub/OWNED"));
            int amountCheck = Account.Instance.AmmoAmounts.Property[shopItem.Type];
            
            // A count of zero or below is wrapped in red color tags; both branches use the same
            // size tag.
            if(amountCheck<= 0){ 

            upgradeListItem.SetItemDescription("<size=30><color=red>" + Account.Instance.AmmoAmounts.Property[shopItem.Type].ToString() + "</color></size>");
            }
            else
            {
                  upgradeListItem.SetItemDescription("<size=30>" + Account.Instance.AmmoAmounts.Property[shopItem.Type].ToString() + "</size>");

            }
            AmmoTab.UnlockInfo unlockInfo = _ammoTab.GetFlagUnlockInfo(shopItem.Type);
            // The row shows a level lock while the required shop level exceeds the menu level; the
            // level passed for display is ShopLvlRequired + 1.
            if (shopItem.ShopLvlRequired > MenuData.GetLevel())
            {
                upgradeListItem.SetLevel(shopItem.ShopLvlRequired + 1);
                upgradeListItem.SetButtonState(ActiveType.LevelRequired);
            }
            else
            {
                // Price is the product of three factors, rounded to the nearest integer. For
                // example, unlock price 0.5, AmmoMaxPrice 100 and item price 3 give 150.
                upgradeListItem.SetPrice(Mathf.RoundToInt(unlockInfo.Price * _globalStats.AmmoMaxPrice * shopItem.Price));
                upgradeListItem.SetButtonState(ActiveType.Buy);
            }
        }

        protected override bool IgnoreCondition(ProjectileData shopItem, int index)
        {
            // Returns true only for projectiles flagged as unlimited ammo; every other projectile
            // returns false.
            return shopItem.IsUnlimitedAmmo;
        }

        protected override void OnClickBuy(int index, BuySelectListItem listItem)
        {
            ProjectileData data = ShopList[index];
            // PurchaseItem's boolean result gates the grant, so on false nothing is added or
            // redrawn. The buy button's world position is passed along with the price.
            if (Account.Instance.HardCurrencyProperty.PurchaseItem(listItem.price, listItem.BuyButton.transform.position))
            {
                Account.Instance.AddAddAmmo(data.Type,1);
                // Redraws just this row so its owned count reflects the added unit.
                SetListdata(listItem, data, index);
                AnalyticsManager.CreateEvent("Bought Ammo", data.Type.ToString());
            }
        }
    }
}
