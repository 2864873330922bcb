/*
 * Warehouse menu that rescales the account's warehouse stack size on each upgrade and loads both
 * inventory views whenever menu data is set.
 */
namespace WelbeVel.Hub
{
    using UnityEngine;

    public class WarehouseMenu : HubMenuBase
    {
        #region Variables

        [Header("Warehouse")]
        public WarehouseInventory WarehouseInventory;

        public ShipInventory ShipInventory;

        #endregion

        #region Methods

        protected override void OnMenuUpgrade(BuildingType buildingType)
        {
            base.OnMenuUpgrade(buildingType);

            var max = Singleton<Database>.Instance.GlobalStats.WarehouseMaxStackSize;
            // max.Lerp is evaluated at the building's level fraction from GetLevel01. The result
            // is rounded to the nearest integer before it is stored on the account.
            var lerp01 = max.Lerp(MenuData.GetLevel01());
            var intValue = Mathf.RoundToInt(lerp01);

            Singleton<Account>.Instance.WarehouseStackSize.Property = intValue;
        }

        protected override void SetMenuData(MenuBaseData menuData)
        {
            base.SetMenuData(menuData);
            // Both views get array copies of the account inventories as they are at this moment.
            WarehouseInventory.Initialize(Singleton<Account>.Instance.HubInventory.Property.ToArray());
            ShipInventory.Initialize(Singleton<Account>.Instance.ShipInventory.Property.ToArray());
        }

        #endregion
    }
}
