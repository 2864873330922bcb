namespace WelbeVel.Hub {
  using System;

  using UnityEngine;

  using WelbeVel.Serialize;
  using WelbeVel.TimeTools;

  /// <summary>
  /// The bought gem mine: the gems it has produced and until when (UTC ticks, protected time) it
  /// keeps producing. Stored as XML in SecurePlayerPrefs.
  /// </summary>
  [Serializable]
  public class GemMineSaveData {
    public const string SaveId = "GemMineSaveData";

    public int Gems;
    public long ActiveUntil;

    public GemMineSaveData () {
    }

    public static GemMineSaveData Load () {
      return SerializeToString.XmlDeserializeFromString<GemMineSaveData>(SecurePlayerPrefs.GetString(SaveId, string.Empty)) ?? new GemMineSaveData();
    }

    public static void Save (GemMineSaveData data) {
      SecurePlayerPrefs.SetString(SaveId, SerializeToString.XmlSerializeToString(data));
      SecurePlayerPrefs.Save();
    }

    /// <summary>
    /// Mines between min and max gems (both included). With add the gems join those already
    /// mined, otherwise they replace them.
    /// </summary>
    public void GenerateGems (int min, int max, bool add) {
      int mined = UnityEngine.Random.Range(min, max + 1);
      Gems = add ? Gems + mined : mined;
    }

    /// <summary>
    /// The mine produces for the given hours from now.
    /// </summary>
    public void SetActive (int hours) {
      ActiveUntil = ProtectedTime.GetUTCTime().AddHours(hours).Ticks;
    }
  }

  /// <summary>
  /// The gem mine's treasure timer: when it was last reset (UTC ticks, protected time).
  /// </summary>
  [Serializable]
  public class GemMineTreasureSaveData {
    public const string SaveId = "GemMineTreasureSaveData";

    public long StartTime;

    public GemMineTreasureSaveData () {
    }

    public static GemMineTreasureSaveData Load () {
      return SerializeToString.XmlDeserializeFromString<GemMineTreasureSaveData>(SecurePlayerPrefs.GetString(SaveId, string.Empty)) ?? new GemMineTreasureSaveData();
    }

    public static void Save (GemMineTreasureSaveData data) {
      SecurePlayerPrefs.SetString(SaveId, SerializeToString.XmlSerializeToString(data));
      SecurePlayerPrefs.Save();
    }

    /// <summary>
    /// Restarts the treasure timer from now.
    /// </summary>
    public void ResetTime () {
      StartTime = ProtectedTime.GetUTCTime().Ticks;
    }
  }
}
