/*
 * ScriptableObject holding one hub building's configuration (name term, save key, per-tier
 * ShopUpgrades and build times) plus its saved progress in a MenuSaveData. Progress is
 * XML-serialized into SecurePlayerPrefs under SaveId; Load runs on enable and from most getters
 * when SaveData is null, and each Load or Save raises OnDataChange. An upgrade takes two calls:
 * UpgradeShop sets LevelBuffer to the next level and records start and end times, then UpgradeDone
 * raises Level to match, clears delivered items and raises OnUpgrade and
 * HubEvents.BuildingUpgraded.
 */
namespace WelbeVel.Hub {
  using System;

  using UnityEngine;

  using I2.Loc;

  using WelbeVel.Serialize;
  using WelbeVel.Utility;
  using BehaviorDesigner.Runtime;

  [System.Serializable, CreateAssetMenu(fileName = "ShopData", menuName = "Warships/Hub/MenuDataBase")]
  public class MenuBaseData : ScriptableObject {
    [TermsPopup, SerializeField] protected string _Name;
    public string Name { get { return _Name; } }
    public BuildingType buildingType;
    [SerializeField] protected string _SaveId;
    public string SaveId { get { return _SaveId; } }
    public MenuSaveData SaveData { get; protected set; }
    [NonSerialized] int timeLeft = 0;

    public int ExperienceEarned;

    public int[] BuildTimeInSeconds = new int[5];

    public ShopUpgrade[] ShopUpgrades = new ShopUpgrade[]{};
    public Action OnDataChange;
    public Action<BuildingType> OnUpgrade;
    int savedTime = 0;
    float LevelSliderTimeLeft = 0;

    protected virtual void OnEnable () {
      Load();
    }

    public virtual void Load () {
      // If deserialization gives null, a fresh MenuSaveData is used.
      SaveData = SerializeToString.XmlDeserializeFromString<MenuSaveData>(SecurePlayerPrefs.GetString(SaveId, string.Empty)) ?? new MenuSaveData();
      OnUpdateEvent();
    }

    public virtual void Save () {
      SecurePlayerPrefs.SetString(SaveId, SerializeToString.XmlSerializeToString(SaveData));
      OnUpdateEvent();
    }

    public virtual int GetLevel () {
      if (SaveData == null) Load();

      return SaveData.Level;
    }

    [NonSerialized, HideInInspector] public bool Active = false;

    public int GetBuildSecondsLeft () {
      if (SaveData == null) Load();

      // Seconds since the same fixed epoch that UpgradeShop uses for StartTime and EndTime.
      var secondsTotal = (int)(DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds;

      // Negative once the end time has passed; not clamped here.
      int timeLeft = SaveData.EndTime - secondsTotal; // EndTime is when the build completes

      return timeLeft;
    }

    public float GetBuildSecondsLeft01 () {
      if (SaveData == null) Load();

      var seconds = (float)(BuildTimeInSeconds[SaveData.LevelBuffer]);

      // Build progress from 0 to 1, e.g. a 100 s build with 25 s left gives 1 - 0.25 = 0.75.
      return 1f - (float)(GetBuildSecondsLeft() / seconds);
    }

    public virtual float GetBuffer01 () {
      if (SaveData == null) Load();

      // Fraction of the way to max level, e.g. LevelBuffer 2 with 5 tiers gives 2/4 = 0.5.
      return ((float)SaveData.LevelBuffer / (ShopUpgrades.Length - 1));
    }

    public virtual float GetLevel01 () {
      if (SaveData == null) Load();

      return ((float)SaveData.Level/(ShopUpgrades.Length - 1));
    }

    public virtual float GetLastLevel01 () {
      if (SaveData == null) Load();

      return ((SaveData.Level - 1f) / (ShopUpgrades.Length - 1));
    }

    public int GetMaxLevel () {
      // Max level is the last ShopUpgrades index, or 0 when there are none.
      if (ShopUpgrades.Length == 0) return 0;

      return (ShopUpgrades.Length-1);
    }
    public virtual void UpgradeShop () {
      // LevelBuffer holds the level under construction while Level stays put until UpgradeDone.
      SaveData.LevelBuffer = Mathf.Clamp(SaveData.Level+1, 0, ShopUpgrades.Length-1);

      SaveData.StartTime = (int)(DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds;

      // BuildTimeInSeconds is indexed by the target level, so it needs an entry per tier.
      SaveData.EndTime = BuildTimeInSeconds[SaveData.LevelBuffer] + SaveData.StartTime;

      // Raised with the unchanged Level, before saving.
      HubEvents.BuildingUpdated(buildingType, SaveData.Level);
      Save();
    }

    public virtual void UpgradeDone () {
      SaveData.Level = Mathf.Clamp(SaveData.Level+1, 0, ShopUpgrades.Length-1);
      // Delivered items are cleared so the next tier's requirements start from zero.
      SaveData.UpgradeItems.Clear();
      SaveData.LevelBuffer = SaveData.Level;

      UpdateShop();

      HubEvents.BuildingUpgraded(buildingType, SaveData.Level);
    }

    private void UpdateShop () {
      if (OnUpgrade != null) 
      {
        OnUpgrade(buildingType);
      }
      OnUpdateEvent();

      Save();
    }

    public ShopUpgrade GetCurrentShopUpgrade () {

      if (ShopUpgrades.Length == 0) return null;
      
      // The clamp keeps a saved level beyond the configured tiers from indexing out of range.
      int level = Mathf.Clamp(GetLevel(), 0, ShopUpgrades.Length-1);
      return ShopUpgrades[level];
    }

    public T GetMenuTab<T> (int level) where T : MenuTab {

      if (ShopUpgrades.Length == 0) return null;

      level = Mathf.Clamp(level, 0, ShopUpgrades.Length-1);

      // Matches the exact runtime type, so a subclass of T is not found.
      MenuTab menuTab = ShopUpgrades[level].MenuTabs.Find((x) => (x.GetType() == typeof(T)));
      return menuTab as T;
    }
    public T[] GetMenuTabs<T> () where T : MenuTab {
      
      int count = ShopUpgrades.Length;

      if (count == 0) return null;

      T[] menus = new T[count];

      for (int i = 0; i < count; i++)
      {
        // An entry is null for a tier with no tab of type T.
        menus[i] = ShopUpgrades[i].MenuTabs.Find((x) => (x.GetType() == typeof(T))) as T;
      }

      return menus;
    }

    public T GetMenuTab<T> () where T : MenuTab {

      return GetMenuTab<T>(GetLevel());
    }

    public void AddUpgradeItem (InventoryItem item) {
      if (SaveData == null) Load();

      var upgradeItem = SaveData.UpgradeItems.Find((a) => (a.Type == item.Type));

      if (upgradeItem != null){
        // Repeated deliveries of one type add up in a single entry.
        upgradeItem.Amount += item.Amount;
      } else {
        SaveData.UpgradeItems.Add(new InventoryItem(item.Type, item.Amount));
      }

      Save();
    }

    public float GetUpgradeItemAmount (ItemType type) {
      if (SaveData == null) Load();

      var upgradeItem = SaveData.UpgradeItems.Find((a) => (a.Type == type));

      if (upgradeItem != null){
        return upgradeItem.Amount;
      }

      return 0;
    }

    protected virtual void OnUpdateEvent () {
      if (OnDataChange != null) OnDataChange();
    }
  }
}
