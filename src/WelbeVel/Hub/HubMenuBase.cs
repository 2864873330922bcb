/*
 * Base component for a hub building's shop menu: it holds the building's MenuBaseData, shows its
 * localized name and tier, and switches between the regular pages and the upgrade page. Assigning
 * MenuData unhooks the previous data's events and hooks the new one. It pushes the same data to
 * each IMenuData on the switch menu's pages and on this GameObject, then reports the level through
 * HubEvents.BuildingUpdated. The upgrade button, HubEvents.OnOpenUpgradePage (subscribed only
 * while enabled) and OnDisable all go through SetUpgradePageActive, which hides the switch menu
 * while the upgrade page shows.
 */
namespace WelbeVel.Hub {
  using System;

  using UnityEngine;
  using UnityEngine.UI;
  using UnityEngine.Events;

  using WelbeVel.UI;

  using I2.Loc;

  /// <summary>
  /// Serializable so a UnityEvent carrying a bool can be wired in the Inspector.
  /// </summary>
  [System.Serializable]
  public class BoolEvent : UnityEvent<bool> {
  }

  public class HubMenuBase : MonoBehaviour, IMenuData {

    protected MenuBaseData _menuData;

    public BuildingType buildingType;

    public ShopMenuUI ShopMenuUI { get; set; }

    public MenuBaseData MenuData {
      get { return _menuData; }
      set { SetMenuData(value); }
    }    

    public Text MenuName, MenuLevel, MenuLevelNumber;
    public Transform Pages;

    public UIButton UpgradeBtn;
    public UISwitchMenu UISwitchMenu;

    public BoolEvent UpgradeUpgradePageActive;

    protected HubMenuUpgrade _hubMenuUpgrade;

    protected virtual void Awake () {

      if (UpgradeBtn != null) {
        // Toggle mode lets the button keep a Selected state, which OnClickUpgradeBtn reads to
        // decide whether to show or hide the upgrade page.
        UpgradeBtn.Toggle = true;
        UpgradeBtn.onClick.AddListener(OnClickUpgradeBtn);
      }

      // Removed in OnDestroy rather than OnDisable, so the tier label keeps following language
      // changes while the menu is disabled.
      EventManager.OnLanguageChanged += OnLanguageChanged;
      WelbeVel.Analytics.AnalyticsManager.CreateScreen("Shop: "+ buildingType.ToString());
    }

    protected virtual void OnDestroy () {
      EventManager.OnLanguageChanged -= OnLanguageChanged;
    }

    protected virtual void OnClickUpgradeBtn () {
      
      SetUpgradePageActive(UpgradeBtn.Selected);
    }
    public virtual void SetUpgradePageActive (bool value) {
      if (ShopMenuUI != null) {
        ShopMenuUI.SetUpgradePageActive(value);
      }
      if (UISwitchMenu != null) {
        UISwitchMenu.SetMenusActive(!value);
        UISwitchMenu.SetButtonsActive(!value);
      }

      if (UpgradeUpgradePageActive != null) {
        // Listeners receive the inverse: true while the regular pages are visible, false while the
        // upgrade page is.
        UpgradeUpgradePageActive.Invoke(!value);
      }
    }

    protected virtual void OnEnable () {
      HubEvents.OnOpenUpgradePage += HubEvents_OnOpenUpgradePage;
    }

    void HubEvents_OnOpenUpgradePage () {
      UpgradeBtn.Selected = true;
      SetUpgradePageActive(true);
    }

    /// <summary>
    /// Disabling always drops back to the regular pages, so the menu reopens without the upgrade
    /// page.
    /// </summary>
    protected virtual void OnDisable () {
      if (UpgradeBtn != null) {
        UpgradeBtn.Selected = false;
      }
      SetUpgradePageActive(false);

      HubEvents.OnOpenUpgradePage -= HubEvents_OnOpenUpgradePage;
    }   
    protected virtual void OnMenuUpgrade (BuildingType buildingType) {
      if (MenuLevel != null) {
        int level = _menuData.GetLevel();
        MenuLevel.text = ScriptLocalization.Get("General/Tier");
        // Levels are stored from zero, so level 0 displays as tier 1.
        MenuLevelNumber.text = (level+1).ToString();

        HubEvents.BuildingUpdated(buildingType, level);
      }
    } 

    void OnLanguageChanged () {
      if (MenuLevel != null && _menuData != null) {
        int level = _menuData.GetLevel();
        MenuLevel.text = ScriptLocalization.Get("General/Tier");
        MenuLevelNumber.text = (level+1).ToString();
      }
    }

    protected virtual void SetMenuData (MenuBaseData menuData) {
      // Unhook the old data first so its events stop updating this menu; the first assignment
      // skips this because _menuData starts null.
      if (_menuData != null) {
        _menuData.OnUpgrade -= OnMenuUpgrade;
        _menuData.OnDataChange -= OnMenuDataUpdate;
      }

      _menuData = menuData;
      _menuData.OnUpgrade += OnMenuUpgrade;
      _menuData.OnDataChange += OnMenuDataUpdate;

      if (MenuName != null) {
        MenuName.text = ScriptLocalization.Get(menuData.Name);
      }
      if (MenuLevel != null && MenuLevelNumber != null) {
        MenuLevel.text = ScriptLocalization.Get("General/Tier");
        MenuLevelNumber.text = (menuData.GetLevel()+1).ToString();
      }

      // Set data for all menus in switch menu
      if (UISwitchMenu != null) {
        foreach (RectTransform rectTransform in UISwitchMenu.Menus) {
          if (rectTransform == null) continue;

          IMenuData i = rectTransform.GetComponent<IMenuData>();

          if (i != null) {
            i.MenuData = menuData;
          }
        }
      }

      var menus = GetComponents<IMenuData>();
      foreach (IMenuData item in menus) {
        // GetComponents also returns this component; assigning its own MenuData would call
        // SetMenuData again without end.
        if (item == (IMenuData)this) continue;

        if (item != null) {
          item.MenuData = menuData;
        }
      }

      HubEvents.BuildingUpdated(buildingType, _menuData.GetLevel());
    }

    protected virtual void OnMenuDataUpdate () {

    }
  }
}
