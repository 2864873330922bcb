using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's own save path: PlayerPrefs values that are signed, so a value edited outside the
/// game reads back as the default. Each value lives in PlayerPrefs under "SPP_" + key as
/// "type:signature:value", and the list of keys written is kept under "SPP__Keys", so DeleteAll
/// wipes the profile and leaves plain PlayerPrefs (IAP ownership "IAPProduct_*", settings) alone.
/// Nothing is cached in memory: every read goes to PlayerPrefs, which the engine keeps across runs.
/// </summary>
public static class SecurePlayerPrefs
{
    const string Prefix = "SPP_";
    const string KeyIndex = "SPP__Keys";
    const string Salt = "WelbeVel.SecurePlayerPrefs";
    const string PurchasesKey = "Purchases";

    /// <summary>
    /// Raised after the stored data has been reloaded from outside (external or cloud storage), so
    /// readers such as Account and StartMenu read their values again.
    /// </summary>
    public static event Action OnDataLoaded;

    #region Get & Set

    public static int GetInt(string key, int defaultValue)
    {
        string value;
        int result;
        if (TryRead(key, 'i', out value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
        {
            return result;
        }
        return defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        Write(key, 'i', value.ToString(CultureInfo.InvariantCulture));
    }

    public static float GetFloat(string key, float defaultValue)
    {
        string value;
        float result;
        if (TryRead(key, 'f', out value) && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
        {
            return result;
        }
        return defaultValue;
    }

    public static void SetFloat(string key, float value)
    {
        Write(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
    }

    public static string GetString(string key, string defaultValue)
    {
        string value;
        if (TryRead(key, 's', out value))
        {
            return value;
        }
        return defaultValue;
    }

    public static void SetString(string key, string value)
    {
        Write(key, 's', value ?? string.Empty);
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(Prefix + key);
    }

    #endregion

    /// <summary>
    /// Records a product the store reported as bought (the product itself keeps its ownership).
    /// </summary>
    public static void SetPurchase(string productId)
    {
        if (string.IsNullOrEmpty(productId))
        {
            return;
        }

        List<string> purchases = new List<string>(GetString(PurchasesKey, string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        if (!purchases.Contains(productId))
        {
            purchases.Add(productId);
            SetString(PurchasesKey, string.Join(" ", purchases.ToArray()));
        }
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(Prefix + key);

        List<string> keys = ReadKeys();
        if (keys.Remove(key))
        {
            WriteKeys(keys);
        }
    }

    /// <summary>
    /// Deletes every value written through SecurePlayerPrefs.
    /// </summary>
    public static void DeleteAll()
    {
        foreach (string key in ReadKeys())
        {
            PlayerPrefs.DeleteKey(Prefix + key);
        }
        PlayerPrefs.DeleteKey(KeyIndex);
        PlayerPrefs.Save();
    }

    static SecurePlayerPrefs()
    {
        // A cloud load replaces the stored data, so the profile readers must read it again.
        WelbeVel.Cloud.CloudDatabase.OnDataLoaded += DataLoaded;
    }

    /// <summary>
    /// Tells the readers that the stored data was replaced from outside.
    /// </summary>
    static void DataLoaded()
    {
        if (OnDataLoaded != null)
        {
            OnDataLoaded();
        }
    }

    #region Storage

    static bool TryRead(string key, char type, out string value)
    {
        value = null;
        string stored = PlayerPrefs.GetString(Prefix + key, null);
        if (string.IsNullOrEmpty(stored) || stored.Length < 3 || stored[0] != type || stored[1] != ':')
        {
            return false;
        }

        int split = stored.IndexOf(':', 2);
        if (split < 0)
        {
            return false;
        }

        string signature = stored.Substring(2, split - 2);
        string data = stored.Substring(split + 1);
        if (signature != Sign(key, type, data))
        {
            Debug.LogWarning("SecurePlayerPrefs: the value of " + key + " was changed outside the game and is ignored");
            return false;
        }

        value = data;
        return true;
    }

    static void Write(string key, char type, string value)
    {
        if (!PlayerPrefs.HasKey(Prefix + key))
        {
            List<string> keys = ReadKeys();
            if (!keys.Contains(key))
            {
                keys.Add(key);
                WriteKeys(keys);
            }
        }

        PlayerPrefs.SetString(Prefix + key, type + ":" + Sign(key, type, value) + ":" + value);
    }

    static string Sign(string key, char type, string value)
    {
        using (SHA256 sha = SHA256.Create())
        {
            byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Salt + "|" + key + "|" + type + "|" + value));
            StringBuilder builder = new StringBuilder(16);
            for (int i = 0; i < 8; i++)
            {
                builder.Append(hash[i].ToString("x2"));
            }
            return builder.ToString();
        }
    }

    static List<string> ReadKeys()
    {
        string index = PlayerPrefs.GetString(KeyIndex, string.Empty);
        return new List<string>(index.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
    }

    static void WriteKeys(List<string> keys)
    {
        PlayerPrefs.SetString(KeyIndex, string.Join("\n", keys.ToArray()));
    }

    #endregion
}
