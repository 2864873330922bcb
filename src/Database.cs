using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;

/// <summary>
/// Read-only catalogue of the game's data: ships, goods, flags, sails, skins, power-ups, pickups,
/// map locations, factions, guns, enemies, treasure chests, ammo, special powers, gun and sail
/// upgrades, first mates, missions, treasure hunts, the quest lines and the tuning numbers. The
/// entries are loaded once, in Ini, from the text asset Resources/Database (JSON, read with
/// JsonUtility.FromJsonOverwrite); art an entry doesn't name stays null.
/// </summary>
public class Database : Singleton<Database>
{
    const string DataAsset = "Database";

    public GlobalStats GlobalStats;
    public StoryQuestline StoryQuestline;
    public MainQuestline MainQuestline;

    public List<Ship> Ships = new List<Ship>();
    public List<Item> Items = new List<Item>();
    public List<Flag> Flags = new List<Flag>();
    public List<Flag> Sails = new List<Flag>();
    public List<Skin> Skins = new List<Skin>();
    public List<PowerUp> PowerUps = new List<PowerUp>();
    public List<Pickup> Pickups = new List<Pickup>();
    public List<Location> Locations = new List<Location>();
    public List<Faction> Factions = new List<Faction>();
    public List<PrefabEntry> Guns = new List<PrefabEntry>();
    public List<PrefabEntry> Enemies = new List<PrefabEntry>();
    public List<PrefabEntry> TreasureChests = new List<PrefabEntry>();
    public List<ProjectileData> Projectiles = new List<ProjectileData>();
    public List<SpecialPowerData> SpecialPowers = new List<SpecialPowerData>();
    public List<GunModifiere> GunsUpgrades = new List<GunModifiere>();
    public List<GunModifiere> SailsUpgrades = new List<GunModifiere>();
    public List<CommanderDataObject> Commanders = new List<CommanderDataObject>();
    public List<MissionDataObject> Missions = new List<MissionDataObject>();
    /// <summary>
    /// One entry per TreasureID, in TreasureID order.
    /// </summary>
    public List<TreasureQuest> TreasureQuests = new List<TreasureQuest>();

    #region Entries

    [Serializable]
    public class Ship
    {
        public string ID;
        public GameObject Prefab;
        /// <summary>
        /// Sold in the shipyard (and counted by GetShipIndex(id, true)).
        /// </summary>
        public bool ShopItem;
        /// <summary>
        /// The ship's data, when the prefab doesn't carry it on its ShipObject.
        /// </summary>
        public PlayerShipData Data;
    }

    [Serializable]
    public class Item
    {
        public ItemType Type;
        public string Name;
        public Sprite Icon;
    }

    [Serializable]
    public class Flag
    {
        public string ID;
        public FlagCategory FlagCat;
        /// <summary>
        /// Resources path of the flag's texture and icon.
        /// </summary>
        public string Path;
        public Texture Texture;
        public Sprite Icon;
    }

    [Serializable]
    public class Skin
    {
        public string ID;
        public ShipClass ShipClass;
        /// <summary>
        /// Resources path of the skin's material and icon.
        /// </summary>
        public string Path;
        public Sprite Icon;
        public Material Material;
    }

    [Serializable]
    public class PowerUp
    {
        public PowerUpType Type;
        /// <summary>
        /// Shown while the power-up is active.
        /// </summary>
        public Sprite Icon;
        /// <summary>
        /// Shown while it is not.
        /// </summary>
        public Sprite Icon2;
    }

    [Serializable]
    public class Pickup
    {
        public PickupType Type;
        public GameObject Prefab;
    }

    [Serializable]
    public class Location
    {
        public LocationType LocationType;
        public LocationID LocationID;
        /// <summary>
        /// Size of the map icon; the trigger radius is half of it.
        /// </summary>
        public int IconSize = 1;
        public Sprite Icon;

        public Location()
        {
        }

        public Location(Location copy)
        {
            LocationType = copy.LocationType;
            LocationID = copy.LocationID;
            IconSize = copy.IconSize;
            Icon = copy.Icon;
        }
    }

    [Serializable]
    public class Faction
    {
        public FactionType Type;
        public Sprite Icon;
    }

    /// <summary>
    /// A prefab by name (guns, enemies, treasure chests).
    /// </summary>
    [Serializable]
    public class PrefabEntry
    {
        public string Name;
        public GameObject Prefab;
    }

    [Serializable]
    public class TreasureQuest
    {
        public TreasureID ID;
        public TreasureData TreasureData;
    }

    #endregion

    protected override void Ini()
    {
        TextAsset data = Resources.Load(DataAsset, typeof(TextAsset)) as TextAsset;
        if (data == null)
        {
            Debug.LogError("Database: Resources/" + DataAsset + " is missing");
        }
        else
        {
            JsonUtility.FromJsonOverwrite(data.text, this);
        }

        if (GlobalStats == null)
        {
            GlobalStats = ScriptableObject.CreateInstance<GlobalStats>();
        }
        if (GlobalStats.UpgradeCurve == null || GlobalStats.UpgradeCurve.length == 0)
        {
            // Without a curve the upgrade level blends linearly from Min to Max.
            GlobalStats.UpgradeCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        }

        PrepareShips();
    }

    /// <summary>
    /// Gives every ship data its id, and a ship without a prefab a bare one that carries its data
    /// (kept under an inactive holder, as prefabs are not in the scene).
    /// </summary>
    void PrepareShips()
    {
        Transform holder = null;
        for (int i = 0; i < Ships.Count; i++)
        {
            Ship ship = Ships[i];
            if (ship.Data != null && string.IsNullOrEmpty(ship.Data.ID))
            {
                ship.Data.ID = ship.ID;
            }

            if (ship.Prefab == null && ship.Data != null)
            {
                if (holder == null)
                {
                    GameObject holderObject = new GameObject("DatabasePrefabs");
                    holderObject.SetActive(false);
                    holder = holderObject.transform;
                    holder.SetParent(transform, false);
                }

                GameObject prefab = new GameObject(ship.ID);
                prefab.transform.SetParent(holder, false);
                prefab.AddComponent<ShipObject>().ShipData = ship.Data;
                ship.Prefab = prefab;
            }
        }
    }

    #region Ships

    public Ship GetShip(string id)
    {
        return Ships.Find(x => x.ID == id);
    }

    public Ship GetShip(int index)
    {
        if (index < 0 || index >= Ships.Count)
        {
            return null;
        }
        return Ships[index];
    }

    /// <summary>
    /// Place of the ship in the list, or among the shop ships only (the shipyard's order); -1 when
    /// unknown.
    /// </summary>
    public int GetShipIndex(string id, bool shopOnly)
    {
        int index = 0;
        for (int i = 0; i < Ships.Count; i++)
        {
            if (shopOnly && !Ships[i].ShopItem)
            {
                continue;
            }
            if (Ships[i].ID == id)
            {
                return index;
            }
            index++;
        }
        return -1;
    }

    public PlayerShipData GetShipData(string id)
    {
        Ship ship = GetShip(id);
        if (ship == null)
        {
            return null;
        }
        if (ship.Data != null)
        {
            return ship.Data;
        }
        if (ship.Prefab != null)
        {
            ShipObject shipObject = ship.Prefab.GetComponentInChildren<ShipObject>(true);
            if (shipObject != null)
            {
                return shipObject.ShipData as PlayerShipData;
            }
        }
        return null;
    }

    #endregion

    #region Look-ups

    public Item GetItem(ItemType type)
    {
        return Items.Find(x => x.Type == type);
    }

    public Flag GetFlag(string id)
    {
        return Flags.Find(x => x.ID == id) ?? Sails.Find(x => x.ID == id);
    }

    public Skin GetSkin(string id)
    {
        return Skins.Find(x => x.ID == id);
    }

    public PowerUp GetPowerUp(PowerUpType type)
    {
        return PowerUps.Find(x => x.Type == type);
    }

    public Pickup GetPickup(PickupType type)
    {
        return Pickups.Find(x => x.Type == type);
    }

    public Location GetLocation(LocationType type)
    {
        return Locations.Find(x => x.LocationType == type);
    }

    public Faction GetFaction(FactionType type)
    {
        return Factions.Find(x => x.Type == type);
    }

    public PrefabEntry GetGun(string name)
    {
        return Guns.Find(x => x.Name == name);
    }

    public PrefabEntry GetEnemy(string name)
    {
        return Enemies.Find(x => x.Name == name);
    }

    public PrefabEntry GetTresureChest(string name)
    {
        return TreasureChests.Find(x => x.Name == name);
    }

    public ProjectileData GetProjectile(ProjectileType type)
    {
        return Projectiles.Find(x => x.Type == type);
    }

    /// <summary>
    /// The mission by its number, counted from 1.
    /// </summary>
    public MissionDataObject GetMission(int missionNo)
    {
        if (missionNo < 1 || missionNo > Missions.Count)
        {
            return null;
        }
        return Missions[missionNo - 1];
    }

    public TreasureQuest GetTreasureQuest(TreasureID id)
    {
        return TreasureQuests.Find(x => x.ID == id);
    }

    public GunModifiere GetSailUpgrade(string id)
    {
        return SailsUpgrades.Find(x => x.ID == id);
    }

    public GunModifiere GetGunUpgrade(string id)
    {
        return GunsUpgrades.Find(x => x.ID == id);
    }

    #endregion

    #region Art

    /// <summary>
    /// Loads the flag's texture and icon from its Resources path, if not loaded yet.
    /// </summary>
    public void InitFlag(Flag flag)
    {
        if (flag == null || string.IsNullOrEmpty(flag.Path))
        {
            return;
        }
        if (flag.Texture == null)
        {
            flag.Texture = Resources.Load(flag.Path, typeof(Texture)) as Texture;
        }
        if (flag.Icon == null)
        {
            flag.Icon = Resources.Load(flag.Path, typeof(Sprite)) as Sprite;
        }
    }

    /// <summary>
    /// Loads the skin's material and icon from its Resources path, if not loaded yet.
    /// </summary>
    public void InitSkin(Skin skin)
    {
        if (skin == null || string.IsNullOrEmpty(skin.Path))
        {
            return;
        }
        if (skin.Material == null)
        {
            skin.Material = Resources.Load(skin.Path, typeof(Material)) as Material;
        }
        if (skin.Icon == null)
        {
            skin.Icon = Resources.Load(skin.Path, typeof(Sprite)) as Sprite;
        }
    }

    #endregion
}
