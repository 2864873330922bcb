/*
 * Drives online match menus from the network game's state and prepares this player's data for
 * matchmaking. Each state change opens the screen named in the matching field, with Aborted
 * reusing NoneScreen. Login authorizes and, in its callback, runs Save, which stores the ship type
 * and computed stats in GameSparksDatabase. Query loads the stored ship value and logs it.
 */
using BattleShip;
using DaldeRio.Networking;
using UnityEngine;
using WelbeVel;
using WelbeVel.UI;

/// <summary>
/// Example of how to use an NetworkMenuHandler. 
/// </summary>
public class MatchMakerUI : NetworkMenuHandler
{
    [MenuName]
    public string NoneScreen;

    [MenuName]
    public string SettingUpScreen;

    [MenuName]
    public string LoadingGameScreen;

    [MenuName]
    public string PlayingScreen;

    [MenuName]
    public string FinishedScreen;

    [MenuName]
    public string SetupFailedScreen;

    protected override void OnNetworkGameStateChanged(NetworkGameHandler.GameState state)
    {
        // The base handler runs first, then the menu switch; states with no case leave the current
        // menu open.
        base.OnNetworkGameStateChanged(state);

        switch (state)
        {
            case NetworkGameHandler.GameState.None:
                OpenMenu(NoneScreen);
                break;

            case NetworkGameHandler.GameState.SettingUp:
                OpenMenu(SettingUpScreen);
                break;

            case NetworkGameHandler.GameState.LoadingGame:
                OpenMenu(LoadingGameScreen);
                break;

            case NetworkGameHandler.GameState.Playing:
                OpenMenu(PlayingScreen);
                break;

            case NetworkGameHandler.GameState.Finished:
                OpenMenu(FinishedScreen);
                break;

            case NetworkGameHandler.GameState.SetupFailed:
                OpenMenu(SetupFailedScreen);
                break;

            case NetworkGameHandler.GameState.Aborted:
                // Go back to menu
                OpenMenu(NoneScreen);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Custom login/determent argument setup for DaldeRioNetworking
    /// </summary>
    protected override bool Login()
    {
        // Signs in, then saves the current ship and its stats, which the arena builds this
        // player's ship from.
        NetworkGameHandler.Instance.Authorize(true, s => Save());
        return true;
    }

    protected override void OnStatusUpdated(string status)
    {
        base.OnStatusUpdated(status);
    }

    void OpenMenu(string id, bool closeParent = true)
    {
        // An unassigned screen name is skipped, so that state leaves the open menu as it is.
        if (string.IsNullOrEmpty(id) == false)
        {
            MenuManager.Instance.OpenMenu(id, closeParent, true);
        }
    }

    public void StartMatchMaking()
    {
        // Both overloads pass 4 as the first argument; this one uses variant 0, and the next casts
        // its variant to uint.
        StartMatchMaking(4, 0);
    }

    public void StartMatchMaking(int variant)
    {
        StartMatchMaking(4, (uint)variant);
    }

    public void Authenticate()
    {
        // Unlike Login, this authorizes with no callback, so nothing is saved.
        NetworkGameHandler.Instance.Authorize(true, null);
    }

    public void Save()
    {
        // The current ship under "SelectedShip" and its stats under "Stats", as the single-player
        // ship computes them; Query reads the ship back.
        Account account = Account.Instance;
        // The crew bonus comes from current crew measured against the Crew upgrade stat, and it
        // feeds both the speed and the reload values below.
        float crewBonus = RewardManager.GetCrewBonus(account.CurrentShipSaveData.CurrentCrew / account.GetShipUpgradeStats(UpgradeSlotType.Crew));
        // Enum.Parse throws when the ship id is not a ShipType name; the enum's integer value is
        // what gets stored.
        GameSparksDatabase.SaveValue("SelectedShip", (int)(ShipType)System.Enum.Parse(typeof(ShipType), account.CurrentShipId.Property));
        GameSparksDatabase.SaveValue("Stats.Health", account.GetShipUpgradeStats(UpgradeSlotType.Hull));
        // Example: a Speed stat of 200 gives 35 + 20 = 55, plus the crew bonus scaled by
        // CrewSpeedBonus.
        GameSparksDatabase.SaveValue("Stats.Speed", 35f + account.GetShipUpgradeStats(UpgradeSlotType.Speed) / 10f + crewBonus * Database.Instance.GlobalStats.CrewSpeedBonus);
        GameSparksDatabase.SaveValue("Stats.Damage", account.GetShipUpgradeStats(UpgradeSlotType.Damage));
        // The crew bonus shortens the reload from 0.5: a bonus of 0.2 with a CrewReloadBonus of
        // 0.5 gives 0.4.
        GameSparksDatabase.SaveValue("Stats.ReloadSpeed", 0.5f - crewBonus * Database.Instance.GlobalStats.CrewReloadBonus);
    }

    public void Query()
    {
        // Only logs the loaded value; nothing else uses it.
        GameSparksDatabase.LoadIntValue("SelectedShip", (value) => { Debug.Log("Saved ship is: " + value); });
    }

    public void Query(string path)
    {

    }

    public void Load()
    {

    }
}
