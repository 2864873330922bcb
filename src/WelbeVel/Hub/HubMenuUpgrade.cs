/*
 * Upgrade page for a hub building: it lists what the next tier still needs (delivered goods and
 * collected treasures), charges hard currency to start the upgrade, and shows a build countdown
 * that a rewarded video can skip. SetMenuData is the single refresh point: it rebuilds the
 * requirements and price, reuses or creates pooled HubResourceItem rows, sets the upgrade button
 * state and starts or stops the Timer coroutine. It runs again after a purchase, a delivery, a
 * language change and a HubEvents.OnBuildingUpgraded for the same building type. Deliveries move
 * goods from the account's hub inventory into the building's saved upgrade items, capped at the
 * remaining need.
 */
namespace WelbeVel.Hub {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;
  using UnityEngine.UI;

  using DG.Tweening;

  using WelbeVel;
  using WelbeVel.UI;
  using WelbeVel.Utility;
  using WelbeVel.Serialize;
  using WelbeVel.Analytics;

  using I2.Loc;

  public class HubMenuUpgrade : MonoBehaviour, IMenuData {
    protected MenuBaseData _menuData;

    public Text DescriptionText;

    public Transform ResourceHolder;

    public ButtonStateGroup UpgradeBtn;
    public Text UpgradeBtnText;

    public HubResourceItem ResourceItemPrefab;

    [Header("Transfer Goods UI")]
    public TransferGoodsUI TransferGoodsUI;

    /// <summary>
    /// Rebuilt by every SetMenuData; resource-row click handlers index into it by requirement
    /// index.
    /// </summary>
    protected InventoryItem[] _structureRequirementItems;
    /// <summary>
    /// Hard-currency cost, read from the requirement entry whose type is ItemType.None; reset to 0
    /// on each refresh.
    /// </summary>
    protected int _upgradePrice = 0;

    public MenuBaseData MenuData {
      get { return _menuData; }
      set { SetMenuData(value); }
    }

    protected List<HubResourceItem> _resourceItems = new List<HubResourceItem>();

    public UIButton SkipBuildTimeBtn;

    public UIButton BackButton;
    /// <summary>
    /// True while SetTimer has started the Timer coroutine, so OnDisable and SetTimer(false) know
    /// to stop it.
    /// </summary>
    bool timerRunning;

    /// <summary>
    /// Result of the last SetMenuData pass; SetTimer(false) reuses it to restore the button state.
    /// </summary>
    bool allItemsUnlocked = false;

    protected virtual void Awake () {

      if (UpgradeBtn != null) {
        UpgradeBtn.OnClick.AddListener(OnClickUpgrade);
      }
      EventManager.OnLanguageChanged += OnLanguageChanged;

      if (SkipBuildTimeBtn != null) {
        SkipBuildTimeBtn.onClick.AddListener(SkipBuildTimer);
      }

      if (BackButton != null) {
        BackButton.onClick.AddListener(OnClickBackButton);
      }
    }

    protected void OnDestroy() {
      EventManager.OnLanguageChanged -= OnLanguageChanged;
    }

    protected virtual void OnEnable () {
      if (TransferGoodsUI != null) {
        TransferGoodsUI.gameObject.SetActive(false);
      }

      HubEvents.OnBuildingUpgraded += HubEvents_OnBuildingUpgraded;

      // Only the ShipYard resumes its countdown on enable; Level differing from LevelBuffer means
      // a build is in progress.
      if (MenuData != null && MenuData.buildingType == BuildingType.ShipYard) {
        SetTimer(_menuData.SaveData.Level != _menuData.SaveData.LevelBuffer);        
      }
    }


    protected virtual void OnDisable () {
      if (TransferGoodsUI != null) {
        TransferGoodsUI.gameObject.SetActive(false);
      }

      HubEvents.OnBuildingUpgraded -= HubEvents_OnBuildingUpgraded;

      if (timerRunning) SetTimer(false);
    }

    void HubEvents_OnBuildingUpgraded (BuildingType building, int level) {
      if (_menuData.buildingType == building) {
        SetMenuData(_menuData);
      }
    }
    protected virtual void OnClickUpgrade () {
      // The upgrade starts only if PurchaseItem reports success.
      if (Account.Instance.HardCurrencyProperty.PurchaseItem(_upgradePrice, UpgradeBtn.transform.position))
      {
        // UpgradeShop starts the build timer rather than raising the level; the level rises later
        // in UpgradeDone.
        MenuData.UpgradeShop();
        SetMenuData(MenuData);

        AnalyticsManager.CreateEvent("Upgrade", _menuData.Name + "to level: " + _menuData.GetLevel());
      }
    }

    void OnLanguageChanged () {
      SetMenuData(MenuData);
    }

    void OnMenuDataUpdated () {

    }

    public virtual void SetMenuData (MenuBaseData menuBaseData) {

      _upgradePrice = 0;
      _menuData = menuBaseData;

      var shopUpgrade = _menuData.GetCurrentShopUpgrade();

      // Requirement list for the current tier; the entry with ItemType.None is read as the
      // currency price, every other entry becomes a delivery row.
      _structureRequirementItems = RewardManager.GetStructureRequirement(_menuData.GetLevel(), _menuData.ExperienceEarned, shopUpgrade.UpgradeItems.ToArray());

      if (MenuData.GetLevel() != MenuData.GetMaxLevel()) {
        ResourceHolder.gameObject.SetActive(true);

        if (DescriptionText != null) {
          DescriptionText.text = ScriptLocalization.Get(shopUpgrade.UpgradeDescription);
        }

        // Starts true and is cleared by any goods or treasure row that is still short.
        allItemsUnlocked = true;

        // Counts pooled rows used; goods rows come first, treasure rows follow in the same pool.
        int currentIndex = 0;
        for (int i = 0; i < _structureRequirementItems.Length; i++) {

          var item = _structureRequirementItems[i];

          // The currency entry gets no row, so row index and requirement index can differ; the
          // click handler therefore captures i, not currentIndex.
          if (item.Type == ItemType.None) {
            //currency
            _upgradePrice = Mathf.RoundToInt(item.Amount);

          } else
          {
            var resourceItem = GetResourceItem(currentIndex);
            currentIndex++;

            int itemAmount = Mathf.RoundToInt(item.Amount);
            int ownedAmount = Mathf.RoundToInt(_menuData.GetUpgradeItemAmount(item.Type));

            resourceItem.SetGoodsIcon(item.Type);
            resourceItem.SetAmount(ownedAmount, itemAmount);

            if (ownedAmount < itemAmount) {
              resourceItem.SetActive(true);
            } else {
              resourceItem.SetActive(false);
            }

            if (ownedAmount < itemAmount && allItemsUnlocked) {              
              allItemsUnlocked = false;
            }

            // Copy of i for the closure; capturing the for-loop variable directly would give every
            // handler its final value.
            int tempInt = i;
            resourceItem.Button.onClick.RemoveAllListeners();
            resourceItem.Button.onClick.AddListener(() => {
              OnClickResourceItem(tempInt);
            });
          }
        }

        for (int i = 0; i < shopUpgrade.TreasureRequirements.Length; i++)
        {
          var resourceItem = GetResourceItem(currentIndex);
          currentIndex++;

          int needed = 1;
          // A treasure counts as 1 owned if its ID is in the account's collected list, otherwise
          // 0, against a need of 1.
          int owend = (Account.Instance.CollectedTreasures.Property.FindIndex( (TreasureID x) => { return x == shopUpgrade.TreasureRequirements[i]; }) != -1) ? 1 : 0;

          resourceItem.SetGoodsIcon(shopUpgrade.TreasureRequirements[i], owend == needed);
          resourceItem.SetAmount(owend, needed);

          if (owend < needed) {
            resourceItem.SetActive(true);
          } else {
            resourceItem.SetActive(false);
          }

          if (owend < needed && allItemsUnlocked) {              
            allItemsUnlocked = false;
          }

          TreasureID tempTreasure = shopUpgrade.TreasureRequirements[i];
          resourceItem.Button.onClick.RemoveAllListeners();
          resourceItem.Button.onClick.AddListener(() => {
            OnClickTreasureItem(tempTreasure);
          });
        }

        // remove unused
        for (var i = currentIndex; i < _resourceItems.Count; i++) {
          // Rows left over from an earlier refresh with more requirements are hidden, not
          // destroyed, so they can be reused.
          _resourceItems[i].gameObject.SetActive(false);
        }

        if (UpgradeBtn != null) {
          // Hidden here and shown again by SetTimer if a build is pending.
          SkipBuildTimeBtn.gameObject.SetActive(false);
          UpgradeBtn.SetState(allItemsUnlocked ? State.Active : State.Disabled);
          UpgradeBtn.SetText(_upgradePrice.ToString());         

          if (UpgradeBtnText != null) {
            UpgradeBtnText.text = ScriptLocalization.Get("General/UPGRADE");
          }
        }

        // Runs after the button setup so a pending build replaces the Active/Disabled state with
        // InActive and the countdown text.
        SetTimer(_menuData.SaveData.Level != _menuData.SaveData.LevelBuffer);
      } else {

        if (DescriptionText != null) {
          DescriptionText.text = ScriptLocalization.Get("General/"+_menuData.Name) + " " + ScriptLocalization.Get("Upgrade Menu/Fully upgraded");
        }

        ResourceHolder.gameObject.SetActive(false);

        if (UpgradeBtn != null) {
          UpgradeBtn.SetState(State.DisableAll);
        }
      }
    }

    private void SetTimer(bool state) {
      
      // Coroutines cannot start on an inactive object, so nothing changes while hidden; OnEnable
      // checks again for the ShipYard.
      if (!gameObject.activeInHierarchy) return;

      if (state) {
        SkipBuildTimeBtn.gameObject.SetActive(true);

        StartCoroutine("Timer");
        UpgradeBtn.SetState(State.InActive);
      } else {

        SkipBuildTimeBtn.gameObject.SetActive(false);
        UpgradeBtnText.text = ScriptLocalization.Get("General/UPGRADE");
        UpgradeBtn.SetState(allItemsUnlocked ? State.Active : State.Disabled);

        if (timerRunning) StopCoroutine("Timer");
      }

      timerRunning = state;
    }
    IEnumerator Timer () {

      // The remaining seconds are read once and then counted down locally, held at zero; the loop
      // runs until SetTimer(false) stops it.
      int seconds = _menuData.GetBuildSecondsLeft();

      while(true) {

        UpgradeBtnText.text = UtilityFunctions.FormatToTime(seconds, TimeFormat.HHMMSS);

        WaitForSeconds wfs = new WaitForSeconds(1);

        yield return wfs;

        seconds = Mathf.Max(seconds - 1, 0);
      }        
    }
    private void SkipBuildTimer () {
      VideoAdHandler.Instance.ShowRewardVideo(VideoComplete);
    }

    private void VideoComplete () {
      // UpgradeDone raises the level and fires HubEvents.BuildingUpgraded, which refreshes this
      // page through HubEvents_OnBuildingUpgraded.
      _menuData.UpgradeDone();
      AnalyticsManager.CreateEvent("VideoRewards", "Watched ad to skip timer: "+_menuData.buildingType + " level " + _menuData.GetLevel() );
    }

    protected virtual void OnClickResourceItem (int index) {
      InventoryItem item = _structureRequirementItems[index];

      int itemAmount = Mathf.RoundToInt(item.Amount);
      int ownedAmount = Mathf.RoundToInt(MenuData.GetUpgradeItemAmount(item.Type));
      int inventoryAmount = Mathf.RoundToInt(InventoryBehaviour.GetInventoryAmount(Account.Instance.HubInventory.Property, item.Type));

      // Suggested transfer is the inventory amount capped at what is still needed, e.g. need 10,
      // delivered 4, inventory 9 gives 6.
      int transferAmount = Mathf.Clamp(inventoryAmount, 0, itemAmount-ownedAmount);

      TransferGoodsUI.TransferGoodsPopup("Deliver to " + MenuData.Name, inventoryAmount, transferAmount, item.Type, (InventoryItem i) => {
          OnItemDelivered(i, index);
      });
    }

    protected virtual void OnClickTreasureItem (TreasureID treasureID)
    {
      TransferGoodsUI.TreasurePopup(treasureID);
    }



    protected virtual void OnItemDelivered (InventoryItem InventoryItem, int index) {

      if (_menuData != null && InventoryItem != null) {
        // Matched by item type rather than by index, so the delivered type decides which
        // requirement is credited.
        var upgradeItem = Array.Find(_structureRequirementItems, x => x.Type == InventoryItem.Type);

        if (upgradeItem != null) {          
          int itemAmount = Mathf.RoundToInt(upgradeItem.Amount);
          int ownedAmount = Mathf.RoundToInt(_menuData.GetUpgradeItemAmount(upgradeItem.Type));

          if (ownedAmount < itemAmount) {
            // Caps the delivery at the remaining need, e.g. need 10, delivered 7, offered 5: only
            // 3 are added and deducted from the inventory.
            if (InventoryItem.Amount > (itemAmount - ownedAmount)) {
              InventoryItem.Amount = itemAmount - ownedAmount;
            }

            _menuData.AddUpgradeItem(InventoryItem);
            InventoryBehaviour.DeductInventoryItem(Account.Instance.HubInventory.Property, InventoryItem.Type, Mathf.RoundToInt(InventoryItem.Amount));

            SetMenuData(_menuData);
          }
        }
      }
    }

    protected HubResourceItem GetResourceItem (int index) {
      // Reuses the pooled row at this index if there is one; otherwise instantiates a row under
      // ResourceHolder and adds it to the pool.
      if (index < _resourceItems.Count) {

        _resourceItems[index].gameObject.SetActive(true);
        return _resourceItems[index];
      } else {
        GameObject instance = Instantiate(ResourceItemPrefab.gameObject, ResourceHolder);
        instance.SetActive(true);

        UtilityFunctions.ResetLocalRectTransform((RectTransform)instance.transform);

        HubResourceItem resourceItem = instance.GetComponent<HubResourceItem>();

        resourceItem.Button.onClick.RemoveAllListeners();

        _resourceItems.Add(resourceItem);

        return resourceItem;
      }
    }

    public void OnModifyLocalization () {
      Debug.Log("Changed");
    }

    protected void OnClickBackButton()
    {
      MenuManager.Instance.CloseMenu("UpgradeMenu");
    }
  }
}
