/*
 * Per-tier upgrade asset (treasures, goods, description term, tabs) and ShopData, a MenuBaseData
 * asset that adds a shop prefab.
 */
namespace WelbeVel.Hub {
  using System;
  using System.Collections.Generic;

  using UnityEngine;

  using I2.Loc;

  using WelbeVel.Serialize;
  using WelbeVel.Utility;
  using BehaviorDesigner.Runtime;

  [System.Serializable]
  public class ShopUpgrade : ScriptableObject {
    /// <summary>
    /// Each listed treasure must be collected before the upgrade button becomes active.
    /// </summary>
    public TreasureID[] TreasureRequirements;
    [TermsPopup]
    public string UpgradeDescription;
    public List<InventoryItem> UpgradeItems = new List<InventoryItem>();
    public List<MenuTab> MenuTabs = new List<MenuTab>();
  }

  [System.Serializable, CreateAssetMenu(fileName = "ShopData", menuName = "Warships/Hub/ShopData")]
  public class ShopData : MenuBaseData {
    public GameObject ShopPrefab;


  }
}
