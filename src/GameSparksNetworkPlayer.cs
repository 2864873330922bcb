/*
 * Extends NetworkPlayer with a GameSparks GSData payload, which its one constructor fills
 * alongside the identity fields.
 */
using DaldeRio.Networking;
using UnityEngine;

public class GameSparksNetworkPlayer : NetworkPlayer
{
    public GameSparks.Core.GSData ScriptData;

    public GameSparksNetworkPlayer(string globalUserId, string peerId, bool isOurself, GameSparks.Core.GSData scriptData, string displayName = null)
    {
        GlobalUserId = globalUserId;
        ScriptData = scriptData;

        SetNetworkPlayer(peerId, isOurself, displayName);
    }
}
