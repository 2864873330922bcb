/*
 * Defines the game's shared enumerations and Play Games achievement ID constants, with no logic.
 * Several enums are marked Serializable, and Unity stores enum fields by integer value. Reordering
 * or inserting members therefore changes what saved data and inspector settings mean. Some enums
 * end in a COUNT or NumberOfTypes member whose value equals the number of members before it.
 */
using System;
using UnityEngine;

[Serializable]
public enum FactionType : int
{
    None,
    Pirate,
    Spanish,
    Portuguese,
    Dutch,
    British,
    French,
    /// <summary>
    /// COUNT is 7, one past French at 6, with None as 0.
    /// </summary>
    COUNT,
}

/// <summary>
/// Values follow declaration order, from Erie as 0 to GoldenYamato as 20.
/// </summary>
public enum ShipType : int
{
    Erie,
    Gearing,
    Nicholas,
    DesMoines,
    Cleveland,
    NewMexico,
    Montana,
    Enterprise,
    Lexington,
    Arizona,
    Hashidate,
    Minekaze,
    Kitakami,
    Shimakaze,
    Aoba,
    Nagato,
    Yamato,
    Hiryu,
    Bismarck,
    GoldenNagato,
    GoldenYamato,
}

[Serializable]
public enum ProjectileType : int
{
    None,
    Cannonball,
    Fireball,
    Chain,
    Scatter,
    MortarBall,
    HomingMissile,
    Torpedo,
}

[Serializable]
public enum EquipmentType : int
{
    NotAnEquip,
    Cannon,
    Sail,
    Extra,
    Hull,
    Armor,
    Weapon,
    Speed,
    SpecialCrew,
    SpecialItem,
    Abilty,
    Skin,
}

[Serializable]
public enum MainQuestID
{
    /// <summary>
    /// None and LevelUp come first, so each MainQuestN has value N + 1: MainQuest1 is 2 and
    /// MainQuest10 is 11.
    /// </summary>
    None,
    LevelUp,
    //MainQuest 1
    MainQuest1,
    MainQuest2,
    MainQuest3,
    MainQuest4,
    MainQuest5,
    MainQuest6,
    MainQuest7,
    MainQuest8,
    MainQuest9,
    MainQuest10,
}

[Serializable]
public enum StoryQuestID
{
    /// <summary>
    /// Same layout as MainQuestID, so StoryQuestN has value N + 1.
    /// </summary>
    None,
    LevelUp,
    //StoryQuest 1
    StoryQuest1,
    StoryQuest2,
    StoryQuest3,
    StoryQuest4,
    StoryQuest5,
    StoryQuest6,
    StoryQuest7,
    StoryQuest8,
    StoryQuest9,
    StoryQuest10,
}

[Serializable]
public enum LocationID
{
    /// <summary>
    /// Values by group: None to Dropped_Loot are 0 to 3, the Caribbean settlements are 4 to 16 and
    /// their islands 17 to 19, the Indonesia settlements are 20 to 36 and their islands 37 to 42,
    /// then Treasure_Treasure is 43, TutorialShip 44, Story_Quest 45 and COUNT 46.
    /// </summary>
    None,
    Hub,
    Main_Quest,
    Dropped_Loot,

    //==================================================> Carribean Location Start
    Settlement_Havanna,
    Settlement_Trinidad,
    Settlement_FloridaKeys,
    Settlement_Nassau,
    Settlement_Jeremie,
    Settlement_ClarenceTown,
    Settlement_PortAuPrince,
    Settlement_Tortuga,
    Settlement_SantaClara,
    Settlement_TurkIslands,
    Settlement_SanJuan,
    Settlement_CaymanIslands,
    Settlement_Batabano,

    Island_Cuba,
    Island_Florida,
    Island_Jamaica,
    //<================================================== Carribean Location End

    //==================================================> Indonesia Location Start
    Settlement_Agats,
    Settlement_Ambon,
    Settlement_Atlas,
    Settlement_Babazar,
    Settlement_Java,
    Settlement_LabuanBay,
    Settlement_Makassar,
    Settlement_Manado,
    Settlement_Manokwari,
    Settlement_Maumere,
    Settlement_PuluaBuru,
    Settlement_Tarakan,
    Settlement_Ternate,
    Settlement_TiwiIslands,
    Settlement_Sebamban,
    Settlement_Sorong,
    Settlement_Sulawesi,

    Island_Indonesia,
    Island_Papua,
    Island_Philippines,
    Island_Australia,
    Island_Kalimantan,
    Island_Queensland,
    //<================================================== Indonesia Location End

    Treasure_Treasure,
    TutorialShip,
    Story_Quest,
    COUNT


}

/// <summary>
/// None comes last, so its value is 10, and an unset TreasureID field, which defaults to 0, reads
/// as Treasure_1.
/// </summary>
public enum TreasureID : int
{
    Treasure_1, 
    Treasure_2,
    Treasure_3,
    Treasure_4,
    Treasure_5,
    Treasure_6,
    Treasure_7,
    Treasure_8,
    Treasure_9,
    Treasure_10,
    None
}


/// <summary>
/// There is no None member here, so the default value 0 is Hub.
/// </summary>
public enum LocationType : int
{
    Hub,
    Settlement,
    DroppedLoot,
    MainQuest,
    Island,
    Treasure,
    TutorialShip,
    StoryQuest
}

[Serializable]
public enum Items : int
{
    None,
    Cannon,
    Hull,
    Beds,
    Chests,
}

/// <summary>
/// The order differs from ShipType, so an integer cast between the two changes the ship:
/// USS_Cleveland is 1 here while ShipType.Cleveland is 4.
/// </summary>
public enum SpawnType : int
{
    USS_Erie,
    USS_Cleveland,
    USS_Des_Moines,
    USS_Nicholas,
    USS_Gearing,
    USS_Montana,
    USS_New_Mexico,
    USS_Lexington,
    Hashidate,
    Aoba,
    Kitakami,
    Minekaze,
    Shimakaze,
    Nagato,
    Yamato,
    Hiryu,
    GroundTurret,
    GroundFacilities,
}

public enum SpawnConditionType : int
{
    EnemyShips,
    AllyShips,
}

public enum GroundType : int
{
    Bunker_A,
    Bunker_B,
    Bunker_C,
    PileBox_A,
    RadioTower_A,
    RadioTower_B,
    SubmarineHangar,
}

[Serializable]
public enum QuestType : int
{
    Kill,
    Collect,
    Deliver,
    ReachLocation,
    ReachLevel,
}

[Serializable]
public enum ItemTier : int
{
    /// <summary>
    /// After None, tiers come in Material and Produce pairs, so TierN_Material is 2N - 1 and
    /// TierN_Produce is 2N; for example, Tier3_Material is 5.
    /// </summary>
    None,
    Tier1_Material,
    Tier1_Produce,
    Tier2_Material,
    Tier2_Produce,
    Tier3_Material,
    Tier3_Produce,
    Tier4_Material,
    Tier4_Produce,
    Tier5_Material,
    Tier5_Produce,
}

[Serializable]
public enum ItemType : int
{
    None,
    Lumber,
    Stone,
    Cloth,
    Rope,
    Iron,
    Tar,
    Coffee,
    Gunpowder,
    Brick,
    Rum,
    Tobacco,
    SaltedMeat,
    Tin,
    Fruit,
    Glass,
    Sugar,
    Steel,
    Jewels,
    Wine,
    Silk,
    /// <summary>
    /// COUNT is 21, with None as 0 and Lumber to Silk as 1 to 20.
    /// </summary>
    COUNT,
}

[Serializable]
public enum SlotType : int
{
    /// <summary>
    /// Each prefix group takes a consecutive range: US 0 to 4, Jap 5 to 10, Ger 11 to 13.
    /// </summary>
    US_A1,
    US_A2,
    US_B,
    US_C,
    US_D,

    Jap_A1,
    Jap_A2,
    Jap_B1,
    Jap_B2,
    Jap_C,
    Jap_D,

    Ger_A,
    Ger_B,
    Ger_C
}

[Serializable]
public enum PickupType : int
{
    /// <summary>
    /// This enum shares four names with SpecialType but not their values: Torpedo is 5 here and 1
    /// in SpecialType.
    /// </summary>
    Repair,
    DamageIncrease,
    Speed,
    Gold,
    Cash,
    Torpedo,
    Missile,
    Airstrike
}

[Serializable]
public enum SpecialType : int
{
    Repair,
    Torpedo,
    Missile,
    Airstrike
}

[Serializable]
public enum UpgradeSlotType : int
{
    Hull,
    Damage,
    Speed,
    Crew,
    Cargo
}


[Serializable]
public enum PowerUpType : int
{
    DoubleExperience,
    DoubleResources,
    DoubleDamage,
    BetterQuests,       
    DoubleDefence,
    FasterReload,
    /// <summary>
    /// NumberOfTypes is 6, the count of power-ups before it.
    /// </summary>
    NumberOfTypes
}

/// <summary>
/// Same names as UpgradeSlotType plus a leading None, so each value is one higher: Hull is 1 here
/// and 0 there.
/// </summary>
public enum StatisticsType
{
    None ,
    Hull ,
    Damage ,
    Speed ,
    Crew ,
    Cargo 
}

public enum ThrottleType
{
    Paddels,
    Joystick
}




/// <summary>
/// These are const, so their values are inlined wherever they are referenced.
/// </summary>
public static class GPGSIds
{
    public const string achievement_able_seaman = "ACHIEVEMENT_ID_ABLE_SEAMAN";
    public const string achievement_great_seaman = "ACHIEVEMENT_ID_GREAT_SEAMAN";
    public const string achievement_corporal = "ACHIEVEMENT_ID_CORPORAL";
    public const string achievement_100_quests = "ACHIEVEMENT_ID_100_QUESTS";
    public const string achievement_250_quests = "ACHIEVEMENT_ID_250_QUESTS";
    public const string achievement_master_sergeant = "ACHIEVEMENT_ID_MASTER_SERGEANT";
    public const string achievement_simple_one = "ACHIEVEMENT_ID_SIMPLE_ONE";
    public const string achievement_seadog = "ACHIEVEMENT_ID_SEADOG";
    public const string achievement_10_quest = "ACHIEVEMENT_ID_10_QUEST";
    public const string achievement_500_quests = "ACHIEVEMENT_ID_500_QUESTS";
    public const string achievement_private = "ACHIEVEMENT_ID_PRIVATE";
}

public enum ShipClass
{
    Gunboat,
    Brig,
    Corvette,
    Frigate,
    Carrack,
    Galleon,
    ManOWar,
    Leviathan,
    Blackbeard,
    Roger,
    Neptune
}

public enum RescaleRectangle
{
    None,
    MatchComplete,
    MatchWidth,
    MatchHeight
}

public enum MapIconSize
{
    /// <summary>
    /// Members carry explicit values 0, 80, 100 and 150 rather than 0 to 3, so casting one to int
    /// yields that number.
    /// </summary>
    NoIcon = 0,
    IconSmall = 80,
    IconMedium = 100,
    IconLarge = 150,
}

public enum FlagCategory
{
    National,
    Special,
    Default
}

public enum KeyState
{
    Idle,
    Dragging,
    Moving,
    Switching,
}

public enum KeyInteraction
{
    Attach,
    Reset,
    Switch,
    Refresh,
    Drop,
    Destroy,
    Undefined,
    Nothing,
}

public enum InventoryType
{
    HubInventory,
    ShipInventory,
    EnemyShip
}

public enum StoryEnemyState
{
    None,
    Waiting,
    Moving,
    Hostile
}

public enum PedestrianType
{
    Normal,
    Drunk
}

public enum MultipleSelections
{
    DeselectLast,
    DeselectNone,
    DeselectAll,
    DeselectFirst
}

public enum OverwriteEnum
{
    Overwrite,
    Revert
}

public enum WaterMovementType
{
    directional,
    island,
    flowmap,
    still
}
