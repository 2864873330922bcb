namespace WelbeVel.Hub {
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// A building's saved state: its level, the level being built (LevelBuffer), the build's start
  /// and end in seconds since 1 Jan 2000 (UTC), and the goods already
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
