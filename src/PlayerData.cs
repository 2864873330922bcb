using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using WelbeVel;
using WelbeVel.Tools;

/// <summary>
/// What the player carries between scenes: the enemy chosen on the sea map, the treasure being
/// hunted, bonus loot unlocked before a fight, the ship's pose on the map, and the damage each
/// shop ship took (a health factor 0..1 per ship, indexed like Database.GetShipIndex(id, true)).
/// Account saves the pose and the health factors and hands them back here on load.
/// </summary>
public static class PlayerData
{
    public static MissionMap.EnemyShipData CurrentEnemy { get; set; }

    static TreasureID currentTreasureID = TreasureID.None;
    public static TreasureID CurrentTreasureID
    {
        get { return currentTreasureID; }
        set { currentTreasureID = value; }
    }

    /// <summary>
    /// Loot unlocked (by a video) before the fight; null when there is none.
    /// </summary>
    public static InventoryItem BonusLoot { get; set; }

    /// <summary>
    /// True once the ship has a pose on the map, so the map starts there instead of at the port.
    /// </summary>
    public static ObservableProperty<bool> LocationSet = new ObservableProperty<bool>(false);

    static Vector3 mapLocation;
    public static Vector3 MapLocation
    {
        get { return mapLocation; }
        set
        {
            mapLocation = value;
            LocationSet.Property = true;
        }
    }

    public static Vector3 MapRotation { get; set; }

    /// <summary>
    /// Reads the pose saved as "x%y%z%rx%ry%rz". The all-zero default of a new profile leaves the
    /// pose unset.
    /// </summary>
    public static void SetMapLocation(string data)
    {
        float[] values = ParseFloats(data);
        if (values.Length < 6)
        {
            Debug.LogWarning("PlayerData: can't read map location \"" + data + "\"");
            return;
        }

        Vector3 location = new Vector3(values[0], values[1], values[2]);
        Vector3 rotation = new Vector3(values[3], values[4], values[5]);

        mapLocation = location;
        MapRotation = rotation;
        LocationSet.Property = location != Vector3.zero || rotation != Vector3.zero;
    }

    #region Health

    static float[] playerHealthModifiers;

    /// <summary>
    /// Health factor of every shop ship, 1 = undamaged.
    /// </summary>
    public static float[] PlayerHealthModifiers
    {
        get
        {
            int count = ShopShipCount();
            if (playerHealthModifiers == null || playerHealthModifiers.Length < count)
            {
                float[] modifiers = new float[count];
                for (int i = 0; i < count; i++)
                {
                    modifiers[i] = playerHealthModifiers != null && i < playerHealthModifiers.Length ? playerHealthModifiers[i] : 1f;
                }
                playerHealthModifiers = modifiers;
            }
            return playerHealthModifiers;
        }
    }

    /// <summary>
    /// Health factor of the current ship.
    /// </summary>
    public static float GetHealthModifier()
    {
        int index = CurrentShipIndex();
        if (index < 0 || index >= PlayerHealthModifiers.Length)
        {
            return 1f;
        }
        return PlayerHealthModifiers[index];
    }

    public static void SetHealthModifier(float modifier)
    {
        int index = CurrentShipIndex();
        if (index < 0 || index >= PlayerHealthModifiers.Length)
        {
            return;
        }
        PlayerHealthModifiers[index] = Mathf.Clamp01(modifier);
    }

    /// <summary>
    /// The health factors as saved: "f0%f1%...".
    /// </summary>
    public static string GetHealthString()
    {
        float[] modifiers = PlayerHealthModifiers;
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < modifiers.Length; i++)
        {
            if (i > 0)
            {
                builder.Append('%');
            }
            builder.Append(modifiers[i].ToString("R", CultureInfo.InvariantCulture));
        }
        return builder.ToString();
    }

    /// <summary>
    /// Reads the health factors saved by GetHealthString; ships without a saved value are undamaged.
    /// </summary>
    public static void SetHealthModifiers(string data)
    {
        float[] values = ParseFloats(data);
        float[] modifiers = new float[Mathf.Max(ShopShipCount(), values.Length)];
        for (int i = 0; i < modifiers.Length; i++)
        {
            modifiers[i] = i < values.Length ? Mathf.Clamp01(values[i]) : 1f;
        }
        playerHealthModifiers = modifiers;
    }

    static int CurrentShipIndex()
    {
        return Singleton<Database>.Instance.GetShipIndex(Singleton<Account>.Instance.CurrentShipId.Property, true);
    }

    static int ShopShipCount()
    {
        return Singleton<Database>.Instance.Ships.FindAll(x => x.ShopItem).Count;
    }

    #endregion

    static float[] ParseFloats(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            return new float[0];
        }

        string[] parts = data.Split('%');
        float[] values = new float[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            float value;
            if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                && !float.TryParse(parts[i], NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                return new float[0];
            }
            values[i] = value;
        }
        return values;
    }
}
