/*
 * Static relay that lets any script raise the campaign, mission, difficulty, next-mission and
 * restart events. Each raiser invokes its event only when a handler is subscribed, so calls
 * without listeners do nothing.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;

public class LoadInScenesEvents : MonoBehaviour
{
    #region Delegates
    public delegate void GenericDelegate<T>(T item);
    public delegate void Event();
    #endregion

    #region Events
    public static event GenericDelegate<int> SetCampaign;
    public static event GenericDelegate<int> SetMission;
    public static event GenericDelegate<SharedInt> SetDifficulty;
    public static event Event loadNextMission;
    public static event Event restartMission;
    #endregion

    #region Setup Game
    public static void Campain(int value)
    {
        if (SetCampaign != null) SetCampaign(value);
    }

    public static void Mission(int value)
    {
        if (SetMission != null) SetMission(value);
    }

    public static void Difficulty(int value)
    {
        // The int converts implicitly to a SharedInt, so handlers receive a SharedInt wrapping
        // value.
        if (SetDifficulty != null) SetDifficulty(value);
    }
    #endregion

    #region Load scenes
    public static void NextMission()
    {
        if (loadNextMission != null) loadNextMission();
    }

    public static void RestartLevel()
    {
        if (restartMission != null) restartMission();
    }
    #endregion
}
