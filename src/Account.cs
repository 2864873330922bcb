/*
 * Holds the player's persistent state as a singleton: currencies, quest and treasure progress, hub
 * and ship inventories, equipment, ship and upgrade IDs, commanders, level and experience, ammo
 * and special-power counts, and control settings, mostly wrapped in ObservableProperty values. Ini
 * subscribes to those properties and then runs Load, which fills them from SecurePlayerPrefs under
 * fixed string keys; Save writes the same keys back and flushes. The first watched change, or the
 * first Save, arms save triggers, so scene loads, quitting, pausing, focus loss and IAP purchases
 * each call Save. Currency changes call Save directly. While the component is enabled,
 * EventManager gameplay events feed the ammo, special, pickup and control handlers. Death piles
 * keep up to five copies of dropped inventory until they are collected.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Serialize;
using WelbeVel.Tools;
using WelbeVel.UI;
using System.Collections.Generic;
using WelbeVel.Analytics;
using System.Linq;
using System;
using WelbeVel.SocialPlatforms;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;

public class Account : Singleton<Account>
{
#region Fields
    /// <summary>
    /// Set by LockSave and cleared by UnlockSave, which also runs on every EventManager.OnLoadScene
    /// while the component is enabled.
    /// </summary>
    bool _saveLocked;
    /// <summary>
    /// Raised by AccountChanged, for example after the obsolete currency setters, a commander
    /// unlock, a special use or an experience gain.
    /// </summary>
    public System.Action OnChanged;
    /// <summary>
    /// Becomes true once SubscribeToSaveTriggers has run, so OnSavedPropertyChanged hooks the save
    /// triggers only once.
    /// </summary>
    bool shouldSave;
    float lastSaveTime;

    /// <summary>
    /// Menu name that OutOfCurrency opens when a currency property reports it ran out.
    /// </summary>
    [Header("Menus")]
    [MenuName]
    public string ShopMenu = "IAP";

    /// <summary>
    /// Ini hooks this property's OutOfCurrency to the shop menu and its OnChanged to Save, so each
    /// hard-currency change is written out at once.
    /// </summary>
    public CurrencyProperty HardCurrencyProperty = new CurrencyProperty();
    public CurrencyProperty IapCurrencyProperty = new CurrencyProperty();

    /// <summary>
    /// Persisted under the key "CurrentQuests", which differs only in letter case from the
    /// "currentQuests" key used by CurrentQuests below.
    /// </summary>
    public ObservableProperty<List<QuestData>> QuestData = new ObservableProperty<List<QuestData>>(new List<QuestData>());
    /// <summary>
    /// Running counter behind NewQuestID, saved under "NewQuestID" so IDs keep counting up across
    /// sessions.
    /// </summary>
    ObservableProperty<int> _newQuestID = new ObservableProperty<int>(0);

    public ObservableProperty<List<QuestGenerator.generatedQuests>> generatedQuests = new ObservableProperty<List<QuestGenerator.generatedQuests>>(new List<QuestGenerator.generatedQuests>());
    /// <summary>
    /// Saved under the lowercase key "currentQuests"; keep it distinct from the "CurrentQuests" key
    /// that QuestData uses.
    /// </summary>
    public ObservableProperty<List<QuestGenerator.generatedQuests>> CurrentQuests = new ObservableProperty<List<QuestGenerator.generatedQuests>>(new List<QuestGenerator.generatedQuests>());

    /// <summary>
    /// Stored on disk as a list of ints and cast back to TreasureID on load;
    /// RepairTreasureQuestsForOldSaveData also adds to ActiveTreasureMaps.
    /// </summary>
    public ObservableProperty<List<TreasureID>> CollectedTreasures = new ObservableProperty<List<TreasureID>>(new List<TreasureID>());
    public ObservableProperty<List<TreasureID>> ActiveTreasureMaps = new ObservableProperty<List<TreasureID>>(new List<TreasureID>());

    /// <summary>
    /// Ship cargo; capacity checks use the cargo upgrade stat as stack size and
    /// GetShipInventorySpace as total space.
    /// </summary>
    public ObservableProperty<List<InventoryItem>> ShipInventory = new ObservableProperty<List<InventoryItem>>(new List<InventoryItem>());
    /// <summary>
    /// Warehouse inventory, stacked by WarehouseStackSize; Load repairs it, or replaces it with an
    /// empty hub inventory when nothing was saved.
    /// </summary>
    public ObservableProperty<List<InventoryItem>> HubInventory = new ObservableProperty<List<InventoryItem>>(new List<InventoryItem>());

    /// <summary>
    /// Kept index-aligned with cachedInventories: DropInventoryOnDeath and
    /// RestoreShipInventoryFromDeathPile add and remove entries at the same index in both lists.
    /// </summary>
    List<DeathInventoryPile> deathInventoryPiles = new List<DeathInventoryPile>(5);
    List<StoredInventory> cachedInventories = new List<StoredInventory>(5);

    public ObservableProperty<int> CameraZoomDistance = new ObservableProperty<int>();

    /// <summary>
    /// The control setting is persisted as an int; the EventManager handlers cast it to and from
    /// int for callers.
    /// </summary>
    [SerializeField]
    public ObservableProperty<ControlType> _rotateControls = new ObservableProperty<ControlType>(ControlType.Touch);
    [SerializeField]
    public ObservableProperty<ThrottleType> _movementControls = new ObservableProperty<ThrottleType>(ThrottleType.Paddels);


    /// <summary>
    /// Stack size passed to InventoryBehaviour for the hub; on a new save Load defaults it to the
    /// WarehouseMaxStackSize minimum from GlobalStats.
    /// </summary>
    public ObservableProperty<int> WarehouseStackSize = new ObservableProperty<int>(0);

    /// <summary>
    /// Ship lookup key; CurrentPlayerShipData resolves it through Database.Instance.GetShipData on
    /// its first read.
    /// </summary>
    public ObservableProperty<string> CurrentShipId = new ObservableProperty<string>("Erie");
    public ObservableProperty<string> CurrentSailUpgradeId = new ObservableProperty<string>(string.Empty);
    public ObservableProperty<string> CurrentGunUpgradeId = new ObservableProperty<string>(string.Empty);
    /// <summary>
    /// Runtime equipment objects; only the EquipmentSaveData lists below are serialized, and
    /// LoadEquipmentData and SaveEquipmentData convert between the two forms.
    /// </summary>
    ObservableProperty<List<EquipmentData>> _CurrentEquipment = new ObservableProperty<List<EquipmentData>>(new List<EquipmentData>());
    ObservableProperty<List<EquipmentData>> _AllOwnedEquipment = new ObservableProperty<List<EquipmentData>>(new List<EquipmentData>());
    ObservableProperty<List<EquipmentSaveData>> CurrentEquipmentSave = new ObservableProperty<List<EquipmentSaveData>>(new List<EquipmentSaveData>());
    ObservableProperty<List<EquipmentSaveData>> AllOwnedEquipmentSave = new ObservableProperty<List<EquipmentSaveData>>(new List<EquipmentSaveData>());

    protected ObservableProperty<int> _currentMainQuestIndex = new ObservableProperty<int>(0);
    protected ObservableProperty<int> _currentStoryQuestIndex = new ObservableProperty<int>(0);
    public ObservableProperty<List<int>> ShownStoryLineReachedLevelNarrative = new ObservableProperty<List<int>>(new List<int>());
    /// <summary>
    /// Index into Database.Instance.Commanders, read by CurrentCommander.
    /// </summary>
    public ObservableProperty<int> CurrentCommandorIndex = new ObservableProperty<int>(0);
    /// <summary>
    /// Indices of unlocked commanders, kept free of duplicates by UnlockCommandor.
    /// </summary>
    protected ObservableProperty<List<int>> _unlockedCommandors = new ObservableProperty<List<int>>(new List<int>());

    /// <summary>
    /// GainExperience shows _level + 1 in the UI, so the stored value is one below the level
    /// displayed there.
    /// </summary>
    protected ObservableProperty<int> _level = new ObservableProperty<int>(0);
    protected ObservableProperty<int> _experience = new ObservableProperty<int>(0);

    protected ObservableProperty<float> _dynamicDifficulty = new ObservableProperty<float>(0);

    /// <summary>
    /// Load fills one entry per SpecialType value, each saved under the enum name itself.
    /// </summary>
    public ObservableProperty<Dictionary<SpecialType, int>> SpecialPowerAmounts = new ObservableProperty<Dictionary<SpecialType, int>>(new Dictionary<SpecialType, int>());
    public ObservableProperty<Dictionary<ProjectileType, int>> AmmoAmounts = new ObservableProperty<Dictionary<ProjectileType, int>>(new Dictionary<ProjectileType, int>());

    /// <summary>
    /// Opaque string stored unchanged under the "PowerUps" key.
    /// </summary>
    public ObservableProperty<string> PowerUpsData = new ObservableProperty<string>(string.Empty);

    bool canSave = true;
    float timeBeforeNewSave = 3f;
#endregion

#region Properties

    /// <summary>
    /// The setter stores the value and also raises AccountChanged; EventManager_OnPickup still goes
    /// through this path for gold.
    /// </summary>
    [System.ObsoleteAttribute("Use Account.Instance.HardCurrencyProperty.AddCurrency(MyAmount)")]
    public int HardCurrency
    {
        get { return HardCurrencyProperty.Property; }
        set { HardCurrencyProperty.Property = value; AccountChanged(); }
    }

    [System.ObsoleteAttribute("Use Account.Instance.IapCurrencyProperty.AddCurrency(MyAmount)")]
    public int IAPCurrency
    {
        get { return IapCurrencyProperty.Property; }
        set { IapCurrencyProperty.Property = value; AccountChanged(); }
    }

    /// <summary>
    /// Read and written straight to SecurePlayerPrefs under "CanShowAd" (1 = true, and 1 when the
    /// key is absent), so it is not part of Load or Save.
    /// </summary>
    public bool CanShowAd
    {
        get { return SecurePlayerPrefs.GetInt("CanShowAd", 1) == 1; }
        set { SecurePlayerPrefs.SetInt("CanShowAd", value ? 1 : 0); }
    }

    /// <summary>
    /// Each read advances the counter before returning it, so reading has a side effect: on a fresh
    /// save the first read gives 1 and the next gives 2.
    /// </summary>
    public int NewQuestID
    {
        get { _newQuestID.Property += 1; return _newQuestID.Property; }
    }

    public ControlType RotateControls
    {
        get { return _rotateControls.Property; }
    }

    public ThrottleType MovementControls
    {
        get { return _movementControls.Property; }
    }

    /// <summary>
    /// Built on first read from CurrentPlayerShipData.GetShipStats(); it is kept until the setter
    /// replaces it.
    /// </summary>
    protected ShipStats _currentShipSaveData;
    public ShipStats CurrentShipSaveData
    {
        get
        {
            if (_currentShipSaveData == null)
            {
                _currentShipSaveData = CurrentPlayerShipData.GetShipStats();
            }

            return _currentShipSaveData;
        }
        set
        {
            _currentShipSaveData = value;
        }
    }

    public PlayerShipData _PlayerShipData;
    /// <summary>
    /// Looked up from CurrentShipId on first read and cached; a later change to CurrentShipId does
    /// not refresh the cache unless the setter assigns a new value.
    /// </summary>
    public PlayerShipData CurrentPlayerShipData
    {
        get
        {
            if (_PlayerShipData == null)
            {
                _PlayerShipData = Database.Instance.GetShipData(CurrentShipId.Property);
            }

            return _PlayerShipData;
        }
        set
        {
            _PlayerShipData = value;
        }
    }

    public List<EquipmentData> CurrentEquipment
    {
        get { return _CurrentEquipment.Property; }
        set { _CurrentEquipment.Property = value; }
    }
    public List<EquipmentData> AllOwnedEquipment
    {
        get { return _AllOwnedEquipment.Property; }
        set { _AllOwnedEquipment.Property = value; }
    }

    /// <summary>
    /// Load all equipment save data instances into our equipment lists
    /// </summary>
    public void LoadEquipmentData()
    {
        CurrentEquipment.Clear();
        AllOwnedEquipment.Clear();

        for (int i = 0; i < CurrentEquipmentSave.Property.Count; ++i)
        {
            CurrentEquipment.Add(new EquipmentData());
            CurrentEquipment[i].LoadSaveData(CurrentEquipmentSave.Property[i]);
        }

        for(int i = 0; i < AllOwnedEquipmentSave.Property.Count; ++i)
        {
            AllOwnedEquipment.Add(new EquipmentData());
            AllOwnedEquipment[i].LoadSaveData(AllOwnedEquipmentSave.Property[i]);
        }
    }

    /// <summary>
    /// Store the equipment dataas save data instances
    /// </summary>
    public void SaveEquipmentData()
    {
        CurrentEquipmentSave.Property.Clear();

        for (int i = 0; i < CurrentEquipment.Count; ++i)
        {
            CurrentEquipmentSave.Property.Add(CurrentEquipment[i].CreateSaveData());
        }

        AllOwnedEquipmentSave.Property.Clear();

        for(int i = 0; i < AllOwnedEquipment.Count; ++i)
        {
            AllOwnedEquipmentSave.Property.Add(AllOwnedEquipment[i].CreateSaveData());
        }
    }

    public int CurrentMainQuestIndex
    {
        get { return _currentMainQuestIndex.Property; }
        set { _currentMainQuestIndex.Property = value; }
    }

    public int CurrentStoryQuestIndex
    {
        get { return _currentStoryQuestIndex.Property; }
        set { _currentStoryQuestIndex.Property = value; }
    }

    /// <summary>
    /// Returns null when the database has no commanders or the index is negative; an index of
    /// Commanders.Count or more is not guarded here.
    /// </summary>
    public CommanderDataObject CurrentCommander
    {
        get
        {
            var db = Database.Instance;
            if (db.Commanders.Count != 0 && CurrentCommandorIndex.Property >= 0)
            {
                return db.Commanders[CurrentCommandorIndex.Property];
            }

            return null;
        }
    }

    public int Level
    {
        get { return _level.Property; }
    }

    public int Experience
    {
        get { return _experience.Property; }
    }

    public float DynamicDifficulty
    {
        get { return _dynamicDifficulty.Property; }
        set { _dynamicDifficulty.Property = value; }
    }

    bool shownSpecialOffer;
    float lastShownTime = 0;
    public int SpecialOfferShownCounter = 0;
    /// <summary>
    /// The flag expires 600 seconds of real time after it was last set true. For example, set at
    /// 100 s, it reads true at 650 s and false from 700 s on.
    /// </summary>
    public bool ShownSpecialOffer
    {
        get
        {
            if (Time.realtimeSinceStartup - lastShownTime >= 600)
            {
                shownSpecialOffer = false;
            }
            return shownSpecialOffer;
        }
        set
        {
            // Only a false-to-true change restarts the timer and bumps SpecialOfferShownCounter;
            // setting true again while it is still true does neither.
            if(shownSpecialOffer == false && value)
            {
                lastShownTime = Time.realtimeSinceStartup;
                SpecialOfferShownCounter++;
            }
            shownSpecialOffer = value;
        }
    }
#endregion

#region Functions

    #region Start Menu

    /// <summary>
    /// Property subscriptions come before Load, so any change notification raised while loading
    /// reaches OnSavedPropertyChanged. OnDataLoaded then reruns Load whenever SecurePlayerPrefs
    /// reports freshly loaded data.
    /// </summary>
    protected override void Ini()
    {
        SubscribeToSavedProperties();
        Load();

        HardCurrencyProperty.OutOfCurrency += () => OutOfCurrency(CurrencyType.HardCurrency);
        IapCurrencyProperty.OutOfCurrency += () => OutOfCurrency(CurrencyType.IAPCurrency);

        HardCurrencyProperty.OnChanged += Save;
        IapCurrencyProperty.OnChanged += Save;

        SecurePlayerPrefs.OnDataLoaded += OnDataLoaded;
    }

    void OnDataLoaded()
    {
        Load();
    }

    /// <summary>
    /// The same handlers are removed in OnDisable; each enable also asks QuestGenerator to save its
    /// active and current quest data.
    /// </summary>
    void OnEnable()
    {
        EventManager.OnMovementControlSetup += EventManager_OnRequestMovementControls;
        EventManager.OnMovementSetupChanged += EventManager_OnMovementControlsChanged;
        EventManager.OnRequestRotateControlSetup += EventManager_OnRequestRotateControlSetup;
        EventManager.OnRotateControlSetupChanged += EventManager_OnRotateControlSetupChanged;
        EventManager.OnPickup += EventManager_OnPickup;
        EventManager.OnRequestAmmoAmounts += EventManager_OnRequestAmmoAmounts;
        EventManager.OnRequestAmmoAmount += EventManager_OnRequestAmmoAmount;
        EventManager.OnAmmoUsed += EventManager_OnAmmoUsed;
        EventManager.OnLoadScene += UnlockSave;
        EventManager.OnSpecialClick += EventManager_OnSpecialClicked;
        EventManager.OnRequestSpecialAmount += EventManager_OnRequestSpecialAmount;
        QuestGenerator.SaveActiveQuestData();
        QuestGenerator.SaveCurrentQuestData();
    }

    /// <summary>
    /// Opens the shop menu and, when it has a UISwitchMenu, picks tab 2 for enum value 0 and tab 1
    /// for any other currency.
    /// </summary>
    void OutOfCurrency(CurrencyType currencyType)
    {
        MenuInfo gotoMenu = MenuManager.Instance.OpenMenu(ShopMenu, false, true);

        UISwitchMenu uiswitchMenu = gotoMenu.MenuRect.GetComponent<UISwitchMenu>();

        if (uiswitchMenu != null)
        {
            uiswitchMenu.SetSelection((int)currencyType == 0 ? 2 : 1);
        }
    }

    void OnDisable()
    {
        EventManager.OnMovementControlSetup -= EventManager_OnRequestMovementControls;
        EventManager.OnMovementSetupChanged -= EventManager_OnMovementControlsChanged;
        EventManager.OnRequestRotateControlSetup -= EventManager_OnRequestRotateControlSetup;
        EventManager.OnRotateControlSetupChanged -= EventManager_OnRotateControlSetupChanged;
        EventManager.OnPickup -= EventManager_OnPickup;
        EventManager.OnRequestAmmoAmounts -= EventManager_OnRequestAmmoAmounts;
        EventManager.OnRequestAmmoAmount -= EventManager_OnRequestAmmoAmount;
        EventManager.OnAmmoUsed -= EventManager_OnAmmoUsed;
        EventManager.OnLoadScene -= UnlockSave;
        EventManager.OnSpecialClick -= EventManager_OnSpecialClicked;
        EventManager.OnRequestSpecialAmount -= EventManager_OnRequestSpecialAmount;
    }

    /// <summary>
    /// After this runs, each scene load, application quit, pause, focus loss and IAP purchase calls
    /// Save.
    /// </summary>
    void SubscribeToSaveTriggers()
    {
        EventManager.OnLoadScene += Save;
        EventManager.OnApplicationQuit += Save;
        EventManager.OnApplicationPaused += Save;
        EventManager.OnApplicationLostFocus += Save;
        IAPManager.Instance.OnPurchase.AddListener(OnProductPurchase);
        shouldSave = true;
    }

    void UnsubscribeFromSaveTriggers()
    {
        EventManager.OnLoadScene -= Save;
        EventManager.OnApplicationQuit -= Save;
        EventManager.OnApplicationPaused -= Save;
        EventManager.OnApplicationLostFocus -= Save;
        IAPManager.Instance.OnPurchase.RemoveListener(OnProductPurchase);
        shouldSave = false;
    }

    void OnProductPurchase(IAPProduct product)
    {
        Save();
    }

    #region Inventory

    /// <summary>
    /// Hub counts only the first entry of the given type, while the ship sums every matching entry.
    /// Amounts are truncated to int.
    /// </summary>
    public int GetItemCount(InventoryType inventoryType, ItemType itemType)
    {
        int toReturn = 0;
        switch (inventoryType)
        {
            case InventoryType.HubInventory:
                toReturn = (int)HubInventory.Property.Find(x => x.Type == itemType).Amount;
                break;
            case InventoryType.ShipInventory:
                List<InventoryItem> shipInventory = ShipInventory.Property.FindAll(x => x.Type == itemType); ;
                for (int i = 0; i < shipInventory.Count; i++)
                {
                    toReturn += (int)shipInventory[i].Amount;
                }
                break;
        }
        return toReturn;
    }

    public bool InventoryHasSpace(InventoryType inventoryType, ItemType itemType, int amount)
    {
        int temp;
        return InventoryHasSpace(inventoryType, itemType, amount, out temp);
    }

    /// <summary>
    /// ItemType.None (gold, per AddInventoryItem) skips the lookup, so spaceLeft stays equal to
    /// amount and the result is true. For the ship, the cargo stat is rounded up to a stack size,
    /// so 2.3 becomes 3.
    /// </summary>
    public bool InventoryHasSpace(InventoryType inventoryType, ItemType itemType, int amount, out int spaceLeft)
    {
        bool hasSpace = true;
        spaceLeft = amount;

        if (itemType != ItemType.None)
        {
            switch (inventoryType)
            {
                case InventoryType.HubInventory:
                    spaceLeft = InventoryBehaviour.GetAvailableSpaceLeft(HubInventory.Property, itemType, false,
                        WarehouseStackSize.Property, 0);
                    break;
                case InventoryType.ShipInventory:
                    spaceLeft = InventoryBehaviour.GetAvailableSpaceLeft(this.ShipInventory.Property, itemType, true,
                        Mathf.CeilToInt(GetShipUpgradeStats(UpgradeSlotType.Cargo)), GetShipInventorySpace());
                    break;
            }
        }
        
        hasSpace = spaceLeft >= amount;

        return hasSpace;
    }

    /// <summary>
    /// Evaluates the global ShipInventorySpace range's Lerp at the ship's InventorySpace value and
    /// rounds the result; it returns 0 when there is no ship data.
    /// </summary>
    public int GetShipInventorySpace()
    {
        if (CurrentPlayerShipData == null)
            return 0;
        return Mathf.RoundToInt(Database.Instance.GlobalStats.ShipInventorySpace.Lerp(CurrentPlayerShipData.InventorySpace));
    }

    /// <summary>
    /// Gold is refused with an error because it belongs in currency. The amount is truncated to
    /// int, and ItemAmountChanged fires for both inventory types.
    /// </summary>
    public void AddInventoryItem(InventoryType inventoryType, InventoryItem item)
    {
        if (item.Type == ItemType.None)
        {
            Debug.LogError("ItemType.None means gold, this should be added directly to the currency");
            return;
        }

        switch (inventoryType)
        {
            case InventoryType.HubInventory:
                InventoryBehaviour.AddInventoryItem(HubInventory.Property, item.Type, (int)item.Amount,
                    WarehouseStackSize.Property, false, 0);
                break;
            case InventoryType.ShipInventory:
                InventoryBehaviour.AddInventoryItem(this.ShipInventory.Property, item.Type, (int)item.Amount,
                    Mathf.CeilToInt(GetShipUpgradeStats(UpgradeSlotType.Cargo)), true, GetShipInventorySpace());
                break;
        }
        
        HubEvents.ItemAmountChanged(inventoryType, item.Type);
    }

    /// <summary>
    /// Deducts from the list GetInventoryItem returns; the final flag tells InventoryBehaviour
    /// whether that list is the ship inventory.
    /// </summary>
    public void RemoveInventoryItem(InventoryType inventoryType, InventoryItem item)
    {
        InventoryBehaviour.DeductInventoryItem(GetInventoryItem(inventoryType), item.Type, (int)item.Amount, inventoryType == InventoryType.ShipInventory);
    }

    /// <summary>
    /// Any inventory type other than ShipInventory maps to the hub list.
    /// </summary>
    public List<InventoryItem> GetInventoryItem(InventoryType inventoryType)
    {
        switch (inventoryType)
        {
            case InventoryType.ShipInventory:
                return this.ShipInventory.Property;
            case InventoryType.HubInventory:
                return HubInventory.Property;
            default:
                return HubInventory.Property;
        }
    }
    #endregion

    /// <summary>
    /// Delegates to the matching CurrencyProperty; an unknown currency type buys nothing and
    /// returns false.
    /// </summary>
    public virtual bool PurchaseItem(int value, CurrencyType currencyType)
    {
        switch (currencyType)
        {
            case CurrencyType.HardCurrency:
                return HardCurrencyProperty.PurchaseItem(value);
            case CurrencyType.IAPCurrency:
                return IapCurrencyProperty.PurchaseItem(value);
            default:
                return false;
        }
    }

    public virtual bool PurchaseItem(int value, CurrencyType currencyType, Vector3 UIPosition)
    {
        switch (currencyType)
        {
            case CurrencyType.HardCurrency:
                return HardCurrencyProperty.PurchaseItem(value, UIPosition);
            case CurrencyType.IAPCurrency:
                return IapCurrencyProperty.PurchaseItem(value, UIPosition);
            default:
                return false;
        }
    }

    /// <summary>
    /// Adds the index only once, but raises AccountChanged even when it was already unlocked.
    /// </summary>
    public void UnlockCommandor(int index)
    {
        if (!_unlockedCommandors.Property.Contains(index))
        {
            _unlockedCommandors.Property.Add(index);
        }

        AccountChanged();
    }

    public bool CommandorUnlocked(int index)
    {
        return _unlockedCommandors.Property.Contains(index);
    }

    #region Event Handlers

    /// <summary>
    /// Only gold is handled; it goes through the HardCurrency setter, so AccountChanged fires too.
    /// Other pickup types are ignored here.
    /// </summary>
    void EventManager_OnPickup(PickupType pickup, float amount)
    {
        switch (pickup)
        {
            case PickupType.Gold:
                HardCurrency += (int)amount;
                break;
        }
    }

    /// <summary>
    /// Any use of Cannonball pins its count to -1. For other types, a positive count is reduced and
    /// floored at 0 (3 left, 5 used gives 0). Counts of 0 or -1 stay unchanged. The indexer expects
    /// Load to have added every type.
    /// </summary>
    void EventManager_OnAmmoUsed(ProjectileType type, int amount)
    {
        if (amount > 0 && type == ProjectileType.Cannonball)
        {
            //Never deduct amounts from Cannonball, as it is intended to have unlimited ammo
            AmmoAmounts.Property[type] = -1;
            return;
        }
        if (amount > 0 && AmmoAmounts.Property[type] > 0)
        {
            AmmoAmounts.Property[type] = Math.Max(AmmoAmounts.Property[type] - amount, 0);
        }
    }

    /// <summary>
    /// Walks enum values 0 to Length-1 by cast, so it relies on ProjectileType being numbered
    /// contiguously from 0 and on every key existing in AmmoAmounts.
    /// </summary>
    void EventManager_OnRequestAmmoAmounts(Action<ProjectileType, int> item)
    {
        for (int i = 0; i < Enum.GetValues(typeof(ProjectileType)).Length; i++)
        {
            item((ProjectileType)i, AmmoAmounts.Property[(ProjectileType)i]);
        }
    }

    /// <summary>
    /// A type missing from the dictionary reports 0 instead of throwing.
    /// </summary>
    int EventManager_OnRequestAmmoAmount(ProjectileType item)
    {
        int amount;
        if (AmmoAmounts.Property.TryGetValue(item, out amount))
        {
            return amount;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Same walk as the ammo request: relies on contiguous SpecialType values and on Load having
    /// added every key.
    /// </summary>
    void EventManager_OnRequestSpecialAmount(Action<SpecialType, int> item)
    {
        for (int i = 0; i < Enum.GetValues(typeof(SpecialType)).Length; i++)
        {
            item((SpecialType)i, SpecialPowerAmounts.Property[(SpecialType)i]);
        }
    }

    /// <summary>
    /// The count is read before the aircraft-carrier check, so the key must exist. Otherwise a
    /// positive amount with a positive count deducts down to 0 (count 1, amount 3 gives 0) and
    /// still reports the requested amount. A count of 0 does nothing and raises no event.
    /// </summary>
    void EventManager_OnSpecialClicked(SpecialType item, int amount)
    {
        int count = SpecialPowerAmounts.Property[item];

        // With an aircraft-carrier ship, an airstrike is reported as used without taking a charge,
        // even when the count is zero.
        if (item == SpecialType.Airstrike && CurrentPlayerShipData.Ability == PlayerShipData.SpecialAbility.AircraftCarrier)
        {
            EventManager.SpecialUsed(item, amount);
            return;
        }

        if (amount > 0 && count > 0)
        {
            SpecialPowerAmounts.Property[item] = Math.Max(count - amount, 0);
            EventManager.SpecialUsed(item, amount);
            AccountChanged();
        }
    }

    void EventManager_OnRequestMovementControls(Action<int> cb)
    {
        cb((int)_movementControls.Property);
    }

    /// <summary>
    /// Stores the raw int as a ThrottleType without range checking; the change is persisted through
    /// the observable's save hookup.
    /// </summary>
    void EventManager_OnMovementControlsChanged(int item)
    {
        _movementControls.Property = (ThrottleType)item;
    }

    void EventManager_OnRequestRotateControlSetup(Action<int> cb)
    {
        cb((int)RotateControls);
    }

    void EventManager_OnRotateControlSetupChanged(int item)
    {
        _rotateControls.Property = (ControlType)item;
    }

    #endregion

    #region Load & Save

    /// <summary>
    /// Adds to an existing count or creates the entry. Unlimited types hold -1 in memory, but
    /// SaveAmmo writes -1 for them regardless, so their saved value is unaffected.
    /// </summary>
    public void AddAddAmmo(ProjectileType type, int amount)
    {
        if (AmmoAmounts.Property.ContainsKey(type))
        {
            AmmoAmounts.Property[type] += amount;
        }
        else
        {
            AmmoAmounts.Property.Add(type, amount);
        }
    }
    /// <summary>
    /// Adds to or creates the special count, with no upper or lower bound applied.
    /// </summary>
    public void AddSpecialPower(SpecialType type, int amount)
    {
        if(SpecialPowerAmounts.Property.ContainsKey(type))
        {
            SpecialPowerAmounts.Property[type] += amount;
        }
        else
        {
            SpecialPowerAmounts.Property.Add(type, amount);
        }
    }

    /// <summary>
    /// The requirement is 100 + 50 × stored level. Only one level-up can happen per call. For
    /// example, at level 0 with 0 experience, gaining 400 reaches level 1 with 300 experience left
    /// over, even though the next requirement is 150; that surplus is not applied until the next
    /// call.
    /// </summary>
    public void GainExperience(int amount)
    {
        if(PowerUpsManager.Instance.HasActivePowerUp(PowerUpType.DoubleExperience))
        {
            amount *= 2;
        }

        int reqExp = 100 + 50 * _level.Property;

        _experience.Property += amount;

        if (_experience.Property >= reqExp)
        {
            _level.Property++;

            // Passes the experience before this gain, the displayed new level (stored level + 1
            // after the increment) and the requirement that was just met.
            LevelUp(_experience.Property - amount, _level.Property + 1, reqExp);
            _experience.Property -= reqExp;

            AnalyticsManager.CreateEvent(AnalyticsEventType.LevelUp);
            HeaderUI.UpdateLevel(_level.Property + 1);
            PlayerStatsManager.Instance.IncrementStat(PlayerStatsUpdater.Leveled_Up, 1);
            SocialStatsManager.Instance.IncrementCollection(PlayerStatsUpdater.Leveled_Up, 1);
        }

        AccountChanged();
        HeaderUI.UpdateExp();
    }

    /// <summary>
    /// Forwards to LevelUpHandler only when an instance exists; otherwise the level-up shows no
    /// handler feedback.
    /// </summary>
    void LevelUp(int exp, int NewLevel, int reqExp)
    {
        if (LevelUpHandler.instance != null)
        {
            LevelUpHandler.instance.LevelUp(exp, NewLevel, reqExp);
        }
    }

    /// <summary>
    /// Reads every persisted value with a default for missing keys; a new save starts with 5 IAP
    /// currency. Because OnDataLoaded can call this again, collections are replaced or cleared
    /// rather than appended to.
    /// </summary>
    public void Load()
    {
        CurrentGunUpgradeId.Property = SecurePlayerPrefs.GetString("GunUpgradeId", string.Empty);
        CurrentSailUpgradeId.Property = SecurePlayerPrefs.GetString("SailUpgradeId", string.Empty);

        HardCurrencyProperty.HardSetProperty = SecurePlayerPrefs.GetInt("HardCurrency", 0);
        IapCurrencyProperty.HardSetProperty = SecurePlayerPrefs.GetInt("IAPCurrency", 5);
        Debug.Log("Loading IAP Currency with: " + IapCurrencyProperty.Property);

        CurrentCommandorIndex.Property = SecurePlayerPrefs.GetInt("CurrentCommandorIndex", 0);
        _unlockedCommandors.Property = SerializeToString.XmlDeserializeFromString<List<int>>(SecurePlayerPrefs.GetString("UnlockedCommandors", string.Empty)) ?? new List<int>();

        this.ShipInventory.Property = SerializeToString.XmlDeserializeFromString<List<InventoryItem>>(SecurePlayerPrefs.GetString("ShipInventory", string.Empty)) ?? new List<InventoryItem>();
        // This line has no fallback; a null result is handled after LoadEquipmentData by repair or
        // by replacement with EmptyHubInventory.
        HubInventory.Property = SerializeToString.XmlDeserializeFromString<List<InventoryItem>>(SecurePlayerPrefs.GetString("HubInventory", string.Empty));

        CurrentEquipmentSave.Property = SerializeToString.XmlDeserializeFromString<List<EquipmentSaveData>>(SecurePlayerPrefs.GetString("CurrentEquipment", string.Empty)) ?? new List<EquipmentSaveData>();
        AllOwnedEquipmentSave.Property = SerializeToString.XmlDeserializeFromString<List<EquipmentSaveData>>(SecurePlayerPrefs.GetString("AllOwnedEquipment", string.Empty)) ?? new List<EquipmentSaveData>();

        LoadEquipmentData();

        if (HubInventory.Property != null)
        {
            InventoryBehaviour.RepairWarehouseInventory(HubInventory.Property);
        }
        else
        {
            HubInventory.Property = InventoryBehaviour.EmptyHubInventory();
        }

        QuestData.Property = SerializeToString.XmlDeserializeFromString<List<QuestData>>(SecurePlayerPrefs.GetString("CurrentQuests", string.Empty)) ?? new List<QuestData>();
        // The main quest index must be loaded before RepairTreasureQuestsForOldSaveData runs,
        // since that method loops up to it.
        _currentMainQuestIndex.Property = SecurePlayerPrefs.GetInt("CurrentMainQuestIndex", 0);
        _currentStoryQuestIndex.Property = SecurePlayerPrefs.GetInt("CurrentStoryQuestIndex", 0);
        ShownStoryLineReachedLevelNarrative.Property = SerializeToString.XmlDeserializeFromString<List<int>>(SecurePlayerPrefs.GetString("ShownStoryLineReachedLevelNarrative", string.Empty)) ?? new List<int>();




        _newQuestID.Property = SecurePlayerPrefs.GetInt("NewQuestID", 0);
        generatedQuests.Property = SerializeToString.XmlDeserializeFromString<List<QuestGenerator.generatedQuests>>(SecurePlayerPrefs.GetString("generatedQuests", string.Empty)) ?? new List<QuestGenerator.generatedQuests>();
        CurrentQuests.Property = SerializeToString.XmlDeserializeFromString<List<QuestGenerator.generatedQuests>>(SecurePlayerPrefs.GetString("currentQuests", string.Empty)) ?? new List<QuestGenerator.generatedQuests>();

        // Treasure IDs are saved as plain ints, so they are cast back to TreasureID; a missing or
        // unreadable entry gives an empty list.
        List<int> intIndices = SerializeToString.XmlDeserializeFromString<List<int>>(SecurePlayerPrefs.GetString("CollectedTreasureMaps", string.Empty));
        if(intIndices != null)
        {
            CollectedTreasures.Property = intIndices.Select(treasureIndex => (TreasureID)treasureIndex).ToList();
        }
        else
        {
            CollectedTreasures.Property = new List<TreasureID>();
        }

        intIndices = SerializeToString.XmlDeserializeFromString<List<int>>(SecurePlayerPrefs.GetString("ActiveTreasureMaps", string.Empty));
        if (intIndices != null)
        {
            ActiveTreasureMaps.Property = intIndices.Select(treasureIndex => (TreasureID)treasureIndex).ToList();
        }
        else
        {
            ActiveTreasureMaps.Property = new List<TreasureID>();
        }

        RepairTreasureQuestsForOldSaveData();

        _level.Property = SecurePlayerPrefs.GetInt("Level", 0);
        _experience.Property = SecurePlayerPrefs.GetInt("Experience", 0);
        CurrentShipId.Property = SecurePlayerPrefs.GetString("CurrentShipId", "Erie");

        _dynamicDifficulty.Property = SecurePlayerPrefs.GetFloat("DynamicDifficulty", 0);

        //Old saves may have index of ship, change this to IDs!
        int oldIndex = SecurePlayerPrefs.GetInt("CurrentShipIndex", -1);
        // The old index is turned into a ship ID once, and the key is reset to -1 so later loads
        // skip this step.
        if(oldIndex != -1)
        {
            CurrentShipId.Property = Database.Instance.GetShip(oldIndex).ID;
            SecurePlayerPrefs.SetInt("CurrentShipIndex", -1);
        }

        WarehouseStackSize.Property = SecurePlayerPrefs.GetInt("WarehouseStackSize", Database.Instance.GlobalStats.WarehouseMaxStackSize.Min);
        // The default string is six zero values separated by '%', the same position-then-rotation
        // layout that Save writes.
        PlayerData.SetMapLocation(SecurePlayerPrefs.GetString("PlayerMapPosition", "0.00%0.00%0.00%0.00%0.00%0.00"));
        PlayerData.SetHealthModifiers(SecurePlayerPrefs.GetString("PlayerMapHealth", string.Empty));
        CameraZoomDistance.Property = SecurePlayerPrefs.GetInt("CameraZoomDistance", 0);
        _rotateControls.Property = (ControlType)SecurePlayerPrefs.GetInt("RotateControls", (int)ControlType.Touch);
        _movementControls.Property = (ThrottleType)SecurePlayerPrefs.GetInt("MovementControls", (int)ThrottleType.Paddels);
        PowerUpsData.Property = SecurePlayerPrefs.GetString("PowerUps", string.Empty);

        // Clearing first is required because Add throws on a duplicate key when Load runs a second
        // time.
        if (SpecialPowerAmounts.Property.Count != 0)
            SpecialPowerAmounts.Property.Clear();

        for (int i = 0; i < Enum.GetValues(typeof(SpecialType)).Length; i++)
        {
            SpecialPowerAmounts.Property.Add((SpecialType)i, SecurePlayerPrefs.GetInt(((SpecialType)i).ToString(), 0));
        }

        // Ammo is rebuilt the same way, under the names SaveAmmo writes ("Ammo_" keeps torpedo
        // ammo apart from the Torpedo special); unlimited types load as the -1 SaveAmmo writes.
        AmmoAmounts.Property.Clear();
        for (int i = 0; i < Enum.GetValues(typeof(ProjectileType)).Length; i++)
        {
            ProjectileData data = Database.Instance.GetProjectile((ProjectileType)i);
            AmmoAmounts.Property.Add((ProjectileType)i, data != null && data.IsUnlimitedAmmo ? -1 : SecurePlayerPrefs.GetInt("Ammo_" + ((ProjectileType)i).ToString(), 0));
        }
    }

    /// <summary>
    /// Writes every value under the keys Load reads, then flushes with SecurePlayerPrefs.Save. It
    /// finally calls OnSavedPropertyChanged, so the first Save also arms the save triggers.
    /// </summary>
    public void Save()
    {
        SecurePlayerPrefs.SetString("GunUpgradeId", CurrentGunUpgradeId.Property);
        SecurePlayerPrefs.SetString("SailUpgradeId", CurrentSailUpgradeId.Property);

        SecurePlayerPrefs.SetInt("HardCurrency", HardCurrencyProperty.Property);
        SecurePlayerPrefs.SetInt("IAPCurrency", IapCurrencyProperty.Property);
        Debug.Log("Saving IAP Currency with: " + IapCurrencyProperty.Property);

        SecurePlayerPrefs.SetInt("CurrentCommandorIndex", CurrentCommandorIndex.Property);
        SecurePlayerPrefs.SetString("UnlockedCommandors", SerializeToString.XmlSerializeToString(_unlockedCommandors.Property));

        SecurePlayerPrefs.SetString("ShipInventory", SerializeToString.XmlSerializeToString(this.ShipInventory.Property));
        SecurePlayerPrefs.SetString("HubInventory", SerializeToString.XmlSerializeToString(HubInventory.Property));

        // Must run before the two equipment writes below; otherwise they would serialize stale
        // save lists.
        SaveEquipmentData();

        SecurePlayerPrefs.SetString("CurrentEquipment", SerializeToString.XmlSerializeToString(CurrentEquipmentSave.Property));
        SecurePlayerPrefs.SetString("AllOwnedEquipment", SerializeToString.XmlSerializeToString(AllOwnedEquipmentSave.Property));

        SecurePlayerPrefs.SetInt("CurrentMainQuestIndex", _currentMainQuestIndex.Property);
        SecurePlayerPrefs.SetInt("CurrentStoryQuestIndex", _currentStoryQuestIndex.Property);
        SecurePlayerPrefs.SetString("ShownStoryLineReachedLevelNarrative", SerializeToString.XmlSerializeToString(ShownStoryLineReachedLevelNarrative.Property));
        SecurePlayerPrefs.SetString("CurrentQuests", SerializeToString.XmlSerializeToString(QuestData.Property));

        SecurePlayerPrefs.SetInt("NewQuestID", _newQuestID.Property);
        SecurePlayerPrefs.SetString("generatedQuests", SerializeToString.XmlSerializeToString(generatedQuests.Property));
        SecurePlayerPrefs.SetString("currentQuests", SerializeToString.XmlSerializeToString(CurrentQuests.Property));

        SecurePlayerPrefs.SetString("CollectedTreasureMaps", SerializeToString.XmlSerializeToString(CollectedTreasures.Property.Select(treasureID => (int)treasureID).ToList()));
        SecurePlayerPrefs.SetString("ActiveTreasureMaps", SerializeToString.XmlSerializeToString(ActiveTreasureMaps.Property.Select(treasureID => (int)treasureID).ToList()));

        SecurePlayerPrefs.SetInt("Level", _level.Property);
        SecurePlayerPrefs.SetInt("Experience", _experience.Property);
        SecurePlayerPrefs.SetFloat("DynamicDifficulty", _dynamicDifficulty.Property);
        SecurePlayerPrefs.SetString("CurrentShipId", CurrentShipId.Property);
        SecurePlayerPrefs.SetInt("WarehouseStackSize", WarehouseStackSize.Property);
        // Joins map location x, y, z and rotation x, y, z with '%' into the six-field string that
        // PlayerData.SetMapLocation reads back.
        SecurePlayerPrefs.SetString("PlayerMapPosition", PlayerData.MapLocation.x
            + "%" + PlayerData.MapLocation.y + "%" + PlayerData.MapLocation.z + "%" + PlayerData.MapRotation.x + "%" + PlayerData.MapRotation.y + "%" + PlayerData.MapRotation.z);
        SecurePlayerPrefs.SetString("PlayerMapHealth", PlayerData.GetHealthString());
        SecurePlayerPrefs.SetString("PowerUps", PowerUpsData.Property);
        SaveAmmo();
        SaveSpecialPowers();
        SecurePlayerPrefs.SetInt("CameraZoomDistance", CameraZoomDistance.Property);
        SecurePlayerPrefs.SetInt("RotateControls", (int)_rotateControls.Property);
        SecurePlayerPrefs.SetInt("MovementControls", (int)_movementControls.Property);
        SecurePlayerPrefs.Save();

        OnSavedPropertyChanged();
    }

    /// <summary>
    /// Unlimited types are always written as -1. For other types, a missing dictionary key makes
    /// TryGetValue set the out value to 0, so 0 is written.
    /// </summary>
    void SaveAmmo()
    {
        for (int i = 0; i < Enum.GetValues(typeof(ProjectileType)).Length; i++)
        {
            ProjectileData data = Database.Instance.GetProjectile((ProjectileType)i);
            if (data != null && data.IsUnlimitedAmmo)
            {
                SecurePlayerPrefs.SetInt("Ammo_" + ((ProjectileType)i).ToString(), -1);
            }
            else
            {
                int DEFAULT = 0;
                AmmoAmounts.Property.TryGetValue((ProjectileType)i, out DEFAULT);
                SecurePlayerPrefs.SetInt("Ammo_" + ((ProjectileType)i).ToString(), DEFAULT);
            }
        }
    }
    /// <summary>
    /// Keys are the bare SpecialType names with no prefix, matching Load; a missing entry is
    /// written as 0.
    /// </summary>
    void SaveSpecialPowers()
    {
        for (int i = 0; i < Enum.GetValues(typeof(SpecialType)).Length; i++)
        {
            int DEFAULT = 0;
            SpecialPowerAmounts.Property.TryGetValue((SpecialType)i, out DEFAULT);
            SecurePlayerPrefs.SetInt(((SpecialType)i).ToString(), DEFAULT);
        }
    }

    /// <summary>
    /// The first notification arms the save triggers; after that, shouldSave makes each call a
    /// no-op.
    /// </summary>
    void OnSavedPropertyChanged()
    {
        if (!shouldSave)
        {
            SubscribeToSaveTriggers();
        }
    }

    /// <summary>
    /// A change to any property listed here arms the save triggers. Save still writes values that
    /// are not listed, such as the story quest index and dynamic difficulty.
    /// </summary>
    void SubscribeToSavedProperties()
    {
        HardCurrencyProperty.OnChanged += OnSavedPropertyChanged;
        IapCurrencyProperty.OnChanged += OnSavedPropertyChanged;
        _unlockedCommandors.OnChanged += OnSavedPropertyChanged;
        QuestData.OnChanged += OnSavedPropertyChanged;
        ShipInventory.OnChanged += OnSavedPropertyChanged;
        HubInventory.OnChanged += OnSavedPropertyChanged;
        WarehouseStackSize.OnChanged += OnSavedPropertyChanged;
        CurrentShipId.OnChanged += OnSavedPropertyChanged;
        CurrentSailUpgradeId.OnChanged += OnSavedPropertyChanged;
        CurrentGunUpgradeId.OnChanged += OnSavedPropertyChanged;
        _currentMainQuestIndex.OnChanged += OnSavedPropertyChanged;
        CurrentCommandorIndex.OnChanged += OnSavedPropertyChanged;
        _unlockedCommandors.OnChanged += OnSavedPropertyChanged;
        _level.OnChanged += OnSavedPropertyChanged;
        SpecialPowerAmounts.OnChanged += OnSavedPropertyChanged;
        AmmoAmounts.OnChanged += OnSavedPropertyChanged;
        _rotateControls.OnChanged += OnSavedPropertyChanged;
        _movementControls.OnChanged += OnSavedPropertyChanged;
        _experience.OnChanged += OnSavedPropertyChanged;
        _newQuestID.OnChanged += OnSavedPropertyChanged;
        generatedQuests.OnChanged += OnSavedPropertyChanged;
        CurrentQuests.OnChanged += OnSavedPropertyChanged;
        CameraZoomDistance.OnChanged += OnSavedPropertyChanged;
        CollectedTreasures.OnChanged += OnSavedPropertyChanged;
        ActiveTreasureMaps.OnChanged += OnSavedPropertyChanged;
        PlayerData.LocationSet.OnChanged += OnSavedPropertyChanged;
        PowerUpsData.OnChanged += OnSavedPropertyChanged;
    }

    /// <summary>
    /// Older save data may lack the treasure quests below the current main quest index; add them to the active treasure maps
    /// </summary>
    void RepairTreasureQuestsForOldSaveData()
    {
        for(int mainIndex = 0; mainIndex < CurrentMainQuestIndex; mainIndex++)
        {
            if (ActiveTreasureMaps.Property.FindIndex(x => (int)x == mainIndex) == -1 && CollectedTreasures.Property.FindIndex(x => (int)x == mainIndex) == -1)
            {
                ActiveTreasureMaps.Property.Add((TreasureID)mainIndex);
            }
        }
    }

    public void LockSave()
    {
        _saveLocked = true;
    }

    public void UnlockSave()
    {
        _saveLocked = false;
    }
    
    public int DeathInventoryPileCount
    {
        get { return deathInventoryPiles.Count; }
    }

    /// <summary>
    /// Returns the whole pile at the index, not only its position; an index outside 0 to
    /// DeathInventoryPileCount-1 throws.
    /// </summary>
    public DeathInventoryPile DeathPilePosition(int index)
    {
        return deathInventoryPiles[index];
    }

    /// <summary>
    /// Drops the ship's cargo and, through the true flag, also empties it.
    /// </summary>
    public void DropInventoryOnDeath()
    {
        DropInventoryOnDeath(ShipInventory.Property, true);
    }

    /// <summary>
    /// When five piles already exist, the oldest is evicted and its handler detached before
    /// anything else, even if inv is empty, so there are never more than five. Items are copied so
    /// later changes to inv do not touch the pile, and the pile records PlayerData.MapLocation at
    /// the moment of death.
    /// </summary>
    public void DropInventoryOnDeath(List<InventoryItem> inv, bool shipInventory = false)
    {
        if (deathInventoryPiles.Count >= 5)
        {
            deathInventoryPiles[0].OnCollect -= RestoreShipInventoryFromDeathPile;
            deathInventoryPiles.RemoveAt(0);
            cachedInventories.RemoveAt(0);
        }

        if (inv.Count > 0)
        {
            cachedInventories.Add(new StoredInventory());

            List<InventoryItem> clonedInventory = cachedInventories[cachedInventories.Count - 1].Inventory = new List<InventoryItem>(inv.Count);

            inv.ForEach(item =>
            {
                clonedInventory.Add(new InventoryItem(item));
            });

            deathInventoryPiles.Add(new DeathInventoryPile(clonedInventory, PlayerData.MapLocation));
            deathInventoryPiles[deathInventoryPiles.Count - 1].OnCollect += RestoreShipInventoryFromDeathPile;

            if (shipInventory)
            {
                // The loop ends only if deducting inv[0]'s full amount removes that entry from the
                // list each time.
                while (inv.Count > 0)
                {
                    RemoveInventoryItem(InventoryType.ShipInventory, inv[0]);
                }
            }
        }
    }
    /// <summary>
    /// Runs on any pile's OnCollect and restores every collected pile through AddInventoryItem, so
    /// ship capacity rules apply. It iterates backward so RemoveAt does not skip entries, and it
    /// removes from both aligned lists.
    /// </summary>
    public void RestoreShipInventoryFromDeathPile()
    {
        for (int i = deathInventoryPiles.Count - 1; i >= 0; i--)
        {
            if (deathInventoryPiles[i].Collected)
            {
                for (int j = 0; j < deathInventoryPiles[i].Inventory.Count; j++)
                {
                    AddInventoryItem(InventoryType.ShipInventory, deathInventoryPiles[i].Inventory[j]);
                }

                deathInventoryPiles.RemoveAt(i);
                cachedInventories.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// A dropped inventory with its map position; Collect marks it collected first and then raises
    /// OnCollect, so the handler sees Collected as true.
    /// </summary>
    [Serializable]
    public class DeathInventoryPile
    {
        public System.Action OnCollect;
        public List<InventoryItem> Inventory;
        public Vector3 Position;
        public DeathInventoryPile(List<InventoryItem> inventory, Vector3 position)
        {
            Inventory = inventory;
            Position = position;
            Collected = false;
        }

        public bool Collected { get; protected set; }
        public void Collect()
        {
            Collected = true;

            if (OnCollect != null)
                OnCollect();
        }
    }

    /// <summary>
    /// Holds the cloned item list for a death pile, at the same index as its pile.
    /// </summary>
    class StoredInventory
    {
        public List<InventoryItem> Inventory = new List<InventoryItem>();
    }

    #endregion

    /// <summary>
    /// Lets listeners refresh after account changes; it does not save by itself.
    /// </summary>
    public void AccountChanged()
    {
        if (OnChanged != null)
        {
            OnChanged();
        }
    }

    #endregion

    #region Quest Data

    /// <summary>
    /// Combines the current ship's data and its ShipStats through RewardManager for one upgrade
    /// slot, for example the cargo stack size.
    /// </summary>
    public float GetShipUpgradeStats(UpgradeSlotType type)
    {
        return RewardManager.CalcUpgrade(type, CurrentPlayerShipData, CurrentShipSaveData);
    }

    /// <summary>
    /// Returns a new array, so resizing it leaves the stored list unchanged.
    /// </summary>
    public QuestData[] GetQuestData()
    {
        return QuestData.Property.ToArray();
    }

    /// <summary>
    /// Replaces the stored list with exactly QuestManager.TotalQuestsCount entries copied field by
    /// field, so quests must hold at least that many items; any extras are ignored. Afterwards it
    /// asks QuestGenerator to save its quest data.
    /// </summary>
    public void SetQuestData(List<Quest> quests)
    {
        QuestData.Property = new List<QuestData>(QuestManager.TotalQuestsCount);

        for (int i = 0; i < QuestManager.TotalQuestsCount; ++i)
        {
            QuestData.Property.Add(new QuestData());
            QuestData temp = QuestData.Property[i];

            temp.QuestType = quests[i].QuestType;
            temp.MainQuestID = quests[i].MainQuestID;
            temp.Amount = quests[i].Amount;
            temp.FactionType = quests[i].FactionType;
            temp.ItemType = quests[i].ItemType;
            temp.LocationID = quests[i].LocationID;
            temp.Description = quests[i].Description;
            temp.QuestID = quests[i].QuestID;
            temp.RewardInventory = quests[i].RewardInventory;
            temp.CurrentAmount = quests[i].CurrentAmount;
            temp.Experience = quests[i].Experience;
            temp.Reward = quests[i].Reward;
            temp.RewardType = quests[i].RewardType;
            temp.Actived = quests[i].Actived;
            temp.location = quests[i].location;
        }

        QuestGenerator.SaveActiveQuestData();
        QuestGenerator.SaveCurrentQuestData();
    }

    #endregion
    /// <summary>
    /// Raising ApplicationQuit on destroy makes the armed save triggers run Save one last time.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.ApplicationQuit();
    }

    /// <summary>
    /// Only pausing raises the event; resuming does nothing here.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            EventManager.ApplicationPause();
        }
    }

    /// <summary>
    /// Only losing focus raises the event, which calls Save once the save triggers are armed.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            EventManager.ApplicationLostFocus();
        }
    }
#endregion
}
