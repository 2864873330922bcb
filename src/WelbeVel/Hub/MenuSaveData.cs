namespace WelbeVel.Hub {
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// A building's saved state: its level, the level being built (LevelBuffer), the build's start
  /// and end in seconds of the year (DayOfYear*86400 + time of day), and the goods already
  /// delivered for the next upgrade. Stored as XML under the menu's SaveId.
  /// </summary>
  [Serializable]
  public class MenuSaveData {
    public int Level;
    public int LevelBuffer;
    public int StartTime;
    public int EndTime;
    public List<InventoryItem> UpgradeItems = new List<InventoryItem>();

    public MenuSaveData () {
    }
  }
}
