/*
 * Serializable description of one stat tile: display name, lookup ID, icon and value format.
 */
using UnityEngine;

[System.Serializable]
public class GameStatInfo
{
    public string Name;
    public string ID;
    public Sprite Icon;

    public GameStatsValueType ValueType;

    public enum GameStatsValueType
    {
        Number,
        Time
    }
}
