/*
 * Defines the chest and item data for a treasure reward mini game, along with the concrete reward
 * kinds a chest can hold. A TreasureChest is inspector data: rarity, weight, how many items it
 * holds and the TreasureItem subclasses it accepts, resolved to types by GetSupportedTypes. Each
 * TreasureItem subclass is set up in the same order: AssignValue takes a gold budget, picks or
 * scales its content and returns the value it actually used. Duplicate merges or detects a
 * same-content item, and GetTreasury pays the reward into the account, inventory, power-ups or
 * saved unlock lists. Name, Icon, Amount and the card fields feed the reward card display.
 */
using System;
using UnityEngine;
using WelbeVel.Tools;
using I2.Loc;
using WelbeVel.Serialize;
using System.Collections.Generic;
using WelbeVel.Garage;
using Random = UnityEngine.Random;

namespace WelbeVel.MiniGames.Treasury
{
    /// <summary>
    /// Serializable inspector description of one chest type; it holds no runtime state of its own.
    /// </summary>
    [Serializable]
    public class TreasureChest : IRarity
    {
        [Header("Treasure UI")]
        [SerializeField, TermsPopup]
        protected string NameLocalization;
        public Sprite Icon;
        public Renderer MeshPrefab;
        public Color TextColor = Color.white;

        [SerializeField, Header("Treasure Info")]
        protected int _rarity;
        public int Rarity => _rarity;
        [SerializeField]
        protected int _Weight;
        public int Weight => _Weight;

        public string ItemName => ScriptLocalization.Get(NameLocalization);

        /// <summary>
        /// Stored as type name strings so the inspector can edit them; GetSupportedTypes turns them
        /// back into Type objects.
        /// </summary>
        [TypePopup(typeof(TreasureItem))]
        public string[] SupportedTypes;

        /// <summary>
        /// Returns an array the same length as SupportedTypes, in the same order; a name
        /// Type.GetType cannot resolve leaves null in its slot.
        /// </summary>
        public Type[] GetSupportedTypes()
        {
            var types = new Type[SupportedTypes.Length];
            for (var i = 0; i < SupportedTypes.Length; i++)
                types[i] = Type.GetType(SupportedTypes[i]);
            return types;
        }

        /// <summary>
        /// How many item slots the chest fills, limited to 1 to 4 in the inspector.
        /// </summary>
        [Range(1, 4)]
        public int TotalTreasureItems = 4;
        public int RarityMinItems;
        public int RarityMaxItems;

        public int WaitTime = 60;
        public UnlockType UnlockType;
    }

    /// <summary>
    /// Ammo reward whose projectile kind and count are chosen by AssignValue from the gold budget.
    /// </summary>
    public class AmmoTreasure : TreasureItem
    {
        [SerializeField]
        protected Sprite _icon;
        public override Sprite Icon => _icon;

        [Header("Ammo")]
        public ProjectileType Type;

        /// <summary>
        /// Unmapped projectile kinds fall back to the enum name, so a new kind still shows a label
        /// without a translation term.
        /// </summary>
        public override string Name
        {
            get
            {
                switch (Type)
                {
                    case ProjectileType.None: return string.Empty;
                    case ProjectileType.Cannonball: return ScriptLocalization.Get("Hub/Cannonball");
                    case ProjectileType.Fireball: return ScriptLocalization.Get("Hub/Flaming Shot");
                    case ProjectileType.Chain: return ScriptLocalization.Get("Hub/Chain shot");
                    case ProjectileType.Scatter: return ScriptLocalization.Get("Hub/Scatter");
                    default: return Type.ToString();
                }
            }
        }

        public static string ItemName => ScriptLocalization.Get("TreasureChest/Ammo");

        /// <summary>
        /// Not serialized, so the amount exists only after AssignValue or Duplicate sets it.
        /// </summary>
        protected int _amount;
        public override int Amount => _amount;

        [Header("Card info")]
        [SerializeField]
        protected Vector4 _cardHDRIColor = new Vector4(4.02f, 1f, 1f, 3.48f);
        public override Vector4 CardHDRIColor => _cardHDRIColor;

        [SerializeField]
        protected GameObject _cardPrefab;
        public override GameObject CardPrefab => _cardPrefab;

        public override void GetTreasury()
        {
            Account.Instance.AddAddAmmo(Type, Amount);
        }

        /// <summary>
        /// Picks Scatter or Chain with equal odds, because the integer Random.Range excludes its
        /// upper bound 2. Amount is the budget over 50 rounded up: 120 gold gives 2.4, so 3 shots;
        /// 0 gold gives 0. The whole budget is reported as used.
        /// </summary>
        public override int AssignValue(int gold)
        {
            int ammoType = Random.Range(0, 2);

            Type = (ammoType == 0 ? ProjectileType.Scatter : ProjectileType.Chain);
            _amount = Mathf.CeilToInt(gold / 50f);
            _icon = Database.Instance.GetProjectile(Type).AmmoIcon;

            return gold;
        }

        public override void DebugContent()
        {
            Debug.Log("Ammo: " + Type + " times " + _amount);
        }

        /// <summary>
        /// The cast requires item to be an AmmoTreasure, otherwise it throws. Only the same
        /// projectile kind merges, adding the other item's count into this one.
        /// </summary>
        public override bool Duplicate(TreasureItem item)
        {
            var ammoItem = (AmmoTreasure)item;
            if (Type == ammoItem.Type)
            {
                _amount += ammoItem.Amount;
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Cosmetic unlock reward; the chosen entry is stored by ID in a saved string list under
    /// SaveID.
    /// </summary>
    public class FlagsTreasure : TreasureItem
    {
        /// <summary>
        /// Null until AssignValue runs; Icon and Duplicate read it directly and need it set.
        /// </summary>
        protected Database.Flag _currentFlag;

        public override string Name => ScriptLocalization.Get("TreasureChest/Flags");

        public static string ItemName => ScriptLocalization.Get("TreasureChest/Flags");

        [Header("Card info")]
        [SerializeField]
        protected Vector4 _cardHDRIColor = new Vector4(4.39f, 2.97f, 7.08f, 3.48f);
        public override Vector4 CardHDRIColor => _cardHDRIColor;

        [SerializeField]
        protected GameObject _cardPrefab;
        public override GameObject CardPrefab => _cardPrefab;

        /// <summary>
        /// Virtual so SailsTreasure reuses the same save logic under its own key.
        /// </summary>
        protected virtual string SaveID => "FlagUnlocks";

        public override Sprite Icon => _currentFlag.Icon;

        public override int Amount => 1;

        /// <summary>
        /// Assigns a flag on demand if none was chosen yet. The stored XML list is read, a missing
        /// or unreadable value becomes an empty list, the ID is appended and the whole list is
        /// written back.
        /// </summary>
        public override void GetTreasury()
        {
            if (_currentFlag == null) AssignValue(0);

            var names = SerializeToString.XmlDeserializeFromString<List<string>>(SecurePlayerPrefs.GetString(SaveID, string.Empty)) ?? new List<string>();
            names.Add(_currentFlag.ID);
            SecurePlayerPrefs.SetString(SaveID, SerializeToString.XmlSerializeToString(names));
        }

        /// <summary>
        /// Integer Random.Range excludes the upper bound, so the index runs from 1 to Count-2; with
        /// 10 flags that is 1 to 8. The value returned is the fixed 50, not the budget.
        /// </summary>
        public override int AssignValue(int gold)
        {
            int index = Random.Range(1,Database.Instance.Flags.Count-1);
            _currentFlag = Database.Instance.Flags[index];
            Database.Instance.InitFlag(_currentFlag);

            return GetFixedValue();
        }

        public override void DebugContent() => Debug.Log("Flag: " + _currentFlag.ID);

        /// <summary>
        /// Reports a match for the same flag ID but changes nothing, since Amount is always 1.
        /// </summary>
        public override bool Duplicate(TreasureItem item) => _currentFlag.ID == ((FlagsTreasure)item)._currentFlag.ID;

        public override int GetFixedValue() => 50;
    }

    /// <summary>
    /// Premium currency reward scaled down from the gold budget.
    /// </summary>
    public class GemTreasure : TreasureItem
    {
        [SerializeField]
        protected Sprite _icon;
        public override Sprite Icon => _icon;

        [Header("Gems")]
        [SerializeField]
        protected int _amount;
        public override int Amount => _amount;

        public override string Name => ScriptLocalization.Get("TreasureChest/Gem");

        public static string ItemName => ScriptLocalization.Get("TreasureChest/Gem");

        [Header("Card info")]
        [SerializeField]
        protected Vector4 _cardHDRIColor = new Vector4(3.85f, 2.24f, 1f, 3.48f);
        public override Vector4 CardHDRIColor => _cardHDRIColor;

        [SerializeField]
        protected GameObject _cardPrefab;
        public override GameObject CardPrefab => _cardPrefab;

        public override void GetTreasury()
        {
            Account.Instance.IAPCurrency += _amount;
        }

        /// <summary>
        /// Gems are the budget over 500 rounded up: 1200 gold gives 2.4, so 3 gems. The full budget
        /// is reported as used.
        /// </summary>
        public override int AssignValue(int gold)
        {
            _amount = Mathf.CeilToInt(gold / 500f);
            return gold;
        }

        /// <summary>
        /// Merges with any item passed in, adding its Amount; no type check is made here.
        /// </summary>
        public override bool Duplicate(TreasureItem item)
        {
            _amount += item.Amount;
            return true;
        }
    }

    /// <summary>
    /// Hard currency reward paid out one to one from the budget.
    /// </summary>
    public class GoldTreasure : TreasureItem
    {
        [SerializeField]
        protected Sprite _icon;
        public override Sprite Icon => _icon;

        [Header("Gold")]
        [SerializeField]
        protected int _amount;
        public override int Amount => _amount;

        public override string Name => ScriptLocalization.Get("TreasureChest/Gold");

        public static string ItemName => ScriptLocalization.Get("TreasureChest/Gold");

        [Header("Card info")]
        [SerializeField]
        protected Vector4 _cardHDRIColor = new Vector4(3.85f, 2.24f, 1f, 3.48f);
        public override Vector4 CardHDRIColor => _cardHDRIColor;

        [SerializeField]
        protected GameObject _cardPrefab;
        public override GameObject CardPrefab => _cardPrefab;

        public override void GetTreasury()
        {
            Account.Instance.HardCurrencyProperty.AddCurrency(Amount);
        }

        /// <summary>
        /// The amount equals the budget, so 300 gold in gives a 300 gold card and 300 reported as
        /// used.
        /// </summary>
        public override int AssignValue(int gold)
        {
            _amount = gold;
            return gold;
        }

        public override void DebugContent()
        {
            Debug.Log("Gold: " + _amount);
        }

        public override bool Duplicate(TreasureItem item)
        {
            _amount += item.Amount;
            return true;
        }
    }

    /// <summary>
    /// Inventory goods reward whose item type and count come from RewardManager.GetProduce for the
    /// budget.
    /// </summary>
    public class GoodsTreasure : TreasureItem
    {
        [Header("Goods")]
        public ItemType ItemType;
        [SerializeField]
        protected int _amount;

        public override string Name => ScriptLocalization.Get("Resources/" + ItemType);

        public static string ItemName => ScriptLocalization.Get("TreasureChest/Goods");

        /// <summary>
        /// Looks the icon up on each read, returning null when the database has no entry for
        /// ItemType.
        /// </summary>
        public override Sprite Icon
        {
            get
            {
                Database.Item item = Database.Instance.GetItem(ItemType);
                return item != null ? item.Icon : null;
            }
        }

        public override int Amount => _amount;

        [Header("Card info")]
        [SerializeField]
        protected Vector4 _cardHDRIColor = new Vector4(1.81f, 2.88f, 1f, 3.48f);
        public override Vector4 CardHDRIColor => _cardHDRIColor;

        [SerializeField]
        protected GameObject _cardPrefab;
        public override GameObject CardPrefab => _cardPrefab;

        public override void GetTreasury()
        {
            Account.Instance.AddInventoryItem(InventoryType.HubInventory, new InventoryItem(ItemType, Amount));
        }

        /// <summary>
        /// The produced count is clamped to 1..250, so a produce of 0 still gives 1 item and 400
        /// gives 250. The value reported is count times the item's base price from GlobalStats,
        /// which can be more or less than the budget passed in.
        /// </summary>
        public override int AssignValue(int gold)
        {
            var maxItemCap = 250;

            InventoryItem produce = RewardManager.GetProduce(gold);

            _amount = (int)Mathf.Clamp(produce.Amount, 1, maxItemCap);
            ItemType = produce.Type;

            return _amount * Array.Find(Database.Instance.GlobalStats.ItemStats, x => x.ItemType == ItemType).BasePrice;
        }

        public override void DebugContent()
        {
            Debug.Log("Goods: " + ItemType + " times " + _amount);
        }

        /// <summary>
        /// Merges only with goods of the same ItemType; the cast requires a GoodsTreasure.
        /// </summary>
        public override bool Duplicate(TreasureItem item)
        {
            var goodsItem = (GoodsTreasure)item;
            if (ItemType == goodsItem.ItemType)
            {
                _amount += goodsItem.Amount;
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Power-up reward; the type is drawn at random and the budget does not affect it.
    /// </summary>
    public class PowerUpsTreasure : TreasureItem
    {
        protected PowerUpType PowerUpType;
        protected Database.PowerUp _currentPowerUp;

        public override string Name => ScriptLocalization.Get("TreasureChest/PowerUps");

        public static string ItemName => ScriptLocalization.Get("TreasureChest/PowerUps");

        [Header("Card info")]
        [SerializeField]
        protected Vector4 _cardHDRIColor = new Vector4(4.39f, 2.97f, 7.08f, 3.48f);
        public override Vector4 CardHDRIColor => _cardHDRIColor;

        [SerializeField]
        protected GameObject _cardPrefab;
        public override GameObject CardPrefab => _cardPrefab;

        public override Sprite Icon => _currentPowerUp.Icon;

        public override int Amount => 1;

        /// <summary>
        /// Draws a power-up on demand if AssignValue never ran, then grants one of that type.
        /// </summary>
        public override void GetTreasury()
        {
            if (_currentPowerUp == null) AssignValue(0);

            PowerUpsManager.Instance.AddPowerUp(PowerUpType);
        }

        /// <summary>
        /// The draw runs from 0 to the enum name count minus 2, since the integer Random.Range
        /// excludes its top; with 5 names it yields 0 to 3. The fixed 250 is reported as the value.
        /// </summary>
        public override int AssignValue(int gold)
        {
            int powerUpType = Random.Range(0, Enum.GetNames(typeof(PowerUpType)).Length-1);

            PowerUpType = (PowerUpType)powerUpType;
            _currentPowerUp = Database.Instance.GetPowerUp(PowerUpType);

            return GetFixedValue();
        }

        public override void DebugContent() => Debug.Log("PowerUp: " + PowerUpType);

        /// <summary>
        /// Equal power-up types count as duplicates, with no amount change since Amount is always
        /// 1.
        /// </summary>
        public override bool Duplicate(TreasureItem item) => PowerUpType == ((PowerUpsTreasure)item).PowerUpType;

        public override int GetFixedValue() => 250;
    }

    /// <summary>
    /// Reuses the flag logic for sails: same unlock list handling, but drawn from the Sails list
    /// and saved under its own key.
    /// </summary>
    public class SailsTreasure : FlagsTreasure
    {
        public override string Name => ScriptLocalization.Get("TreasureChest/Sails");

        public static string ItemName => ScriptLocalization.Get("TreasureChest/Sails");

        protected override string SaveID => "SailsUnlocks";

        /// <summary>
        /// Index range matches the flag pick: 1 to Count-2 of Database.Instance.Sails.
        /// </summary>
        public override int AssignValue(int gold)
        {
            int index = Random.Range(1, Database.Instance.Sails.Count-1);

            _currentFlag = Database.Instance.Sails[index];

            Database.Instance.InitFlag(_currentFlag);

            return GetFixedValue();
        }

        public override void DebugContent() => Debug.Log("Sail: " + _currentFlag.ID);
    }

    /// <summary>
    /// Ship unlock reward with a fixed, large value.
    /// </summary>
    public class ShipTreasure : TreasureItem
    {
        public override string Name => UIFriendlyName;

        public static string ItemName => ScriptLocalization.Get("TreasureChest/Ship");

        [Header("Ship")]
        public string ShipName;
        public bool FullyUpgraded;

        [SerializeField]
        protected string _name;
        [SerializeField]
        protected Sprite _icon;
        /// <summary>
        /// Not serialized, so Name is empty until AssignValue sets it.
        /// </summary>
        string UIFriendlyName;

        public override int Amount => 1;

        public override Sprite Icon => _icon;

        [Header("Card info")]
        [SerializeField]
        protected Vector4 _cardHDRIColor = new Vector4(-1.62f, 2.08f, 6.69f, 3.48f);
        public override Vector4 CardHDRIColor => _cardHDRIColor;

        [SerializeField]
        protected GameObject _cardPrefab;
        public override GameObject CardPrefab => _cardPrefab;

        /// <summary>
        /// Unlocks the ship and saves, then refreshes the garage menu if one is registered as Shop
        /// and lists this ship. The entry is reloaded so it reflects the unlock, unhidden in the
        /// menu and marked purchased before its stats change is raised.
        /// </summary>
        public override void GetTreasury()
        {
            ShipStats.UnlockShip(ShipName, FullyUpgraded);
            EventManager.SaveIAPPurchase();

            var garage = (GarageMenu)ItemSelect<GaragePlayer>.GetInstance("Shop");
            if (garage != null)
            {
                int shipIndex = garage.Items.FindIndex(x => x.ShipID == ShipName);
                if (shipIndex != -1)
                {
                    garage.Items[shipIndex].Load();
                    garage.Items[shipIndex].ShouldSkipInMenu = false;
                    garage.ItemPurchased(shipIndex);

                    garage.Items[shipIndex].ShipStatsChanged();
                }
            }
        }

        /// <summary>
        /// Ignores the budget and always sets the same ship and display name, returning the fixed
        /// value.
        /// </summary>
        public override int AssignValue(int gold)
        {
            UIFriendlyName = "Queen Anne's Revenge";
            ShipName = "Blackbeard";
            return GetFixedValue();
        }

        public override void DebugContent() => Debug.Log("Ship: " + ShipName);

        public override bool Duplicate(TreasureItem item) => ShipName == ((ShipTreasure)item).ShipName;

        public override int GetFixedValue() => 250000;
    }

    /// <summary>
    /// Ship skin reward stored by ID in a saved unlock list, like flags.
    /// </summary>
    public class SkinsTreasure : TreasureItem
    {
        protected Database.Skin _currentSkin;

        public override string Name => ScriptLocalization.Get("TreasureChest/Skins");

        public static string ItemName => ScriptLocalization.Get("TreasureChest/Skins");

        [Header("Card info")]
        [SerializeField]
        protected Vector4 _cardHDRIColor = new Vector4(4.39f, 2.97f, 7.08f, 3.48f);
        public override Vector4 CardHDRIColor => _cardHDRIColor;

        [SerializeField]
        protected GameObject _cardPrefab;
        public override GameObject CardPrefab => _cardPrefab;

        protected virtual string SaveID => "SkinUnlocks";

        public override Sprite Icon => _currentSkin.Icon;

        /// <summary>
        /// Shows the skin's ship class in place of a count; needs _currentSkin to be set.
        /// </summary>
        public override string AmountText => _currentSkin.ShipClass.ToString();

        /// <summary>
        /// Same read, append and write pattern as flags, under the SkinUnlocks key, assigning a
        /// skin first if none was chosen.
        /// </summary>
        public override void GetTreasury()
        {
            if (_currentSkin == null) AssignValue(0);

            var names = SerializeToString.XmlDeserializeFromString<List<string>>(SecurePlayerPrefs.GetString(SaveID, string.Empty)) ?? new List<string>();
            names.Add(_currentSkin.ID);
            SecurePlayerPrefs.SetString(SaveID, SerializeToString.XmlSerializeToString(names));
        }

        /// <summary>
        /// Unlike flags the index starts at 0, so it runs from 0 to Count-2.
        /// </summary>
        public override int AssignValue(int gold)
        {
            int index = Random.Range(0, Database.Instance.Skins.Count - 1);
            _currentSkin = Database.Instance.Skins[index];
            Database.Instance.InitSkin(_currentSkin);

            return GetFixedValue();
        }

        public override void DebugContent() => Debug.Log("Flag: " + _currentSkin.ID);

        public override bool Duplicate(TreasureItem item) => _currentSkin.ID == ((SkinsTreasure)item)._currentSkin.ID;

        public override int GetFixedValue() => 250;
    }

    /// <summary>
    /// Base for all chest contents; a ScriptableObject so each kind can be set up as an asset and
    /// cloned per chest.
    /// </summary>
    [Serializable]
    public abstract class TreasureItem : ScriptableObject, ICloneable, IRarity
    {
        [SerializeField, Header("Treasure info")]
        protected int _rarity = 10;
        [SerializeField]
        protected int _weight = 25;
        /// <summary>
        /// Fraction between 0 and 1 exposed through Cap; its use lies outside these classes.
        /// </summary>
        [Range(0, 1)]
        [SerializeField]
        protected float _cap = 1;
        public int Rarity => _rarity;
        public virtual int Weight => _weight;

        public virtual float Cap => _cap;

        [SerializeField]
        protected Color _color = Color.white;

        public virtual string Name => string.Empty;

        public static string ItemName => string.Empty;

        public virtual Sprite Icon => null;

        public virtual int Amount => 0;

        public virtual string AmountText => string.Empty;

        public virtual Color Color => _color;

        public virtual Vector4 CardHDRIColor => Vector4.one;

        public virtual GameObject CardPrefab => null;

        public virtual void GetTreasury() { }

        /// <summary>
        /// Returns the part of the budget the item used; the base item uses none.
        /// </summary>
        public virtual int AssignValue(int gold)
        {
            return 0;
        }

        public virtual void DebugContent() { }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so reference fields such as sprites and prefabs
        /// stay shared with the source.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// The base treats any item as a duplicate; subclasses narrow this by type, content or ID.
        /// </summary>
        public virtual bool Duplicate(TreasureItem item) => true;

        /// <summary>
        /// Items that are not priced at a fixed value report -1; subclasses with fixed prices
        /// return that price from AssignValue.
        /// </summary>
        public virtual int GetFixedValue() => -1;
    }
}
