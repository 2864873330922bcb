/*
 * Connects players through Unity's matchmaking relay and moves raw byte messages between them.
 * CreateQuickGame joins the first listed match or creates one. The creator becomes the server and
 * registers on the relay; joiners connect through it as clients. Update polls the host every
 * frame: it records connections in m_PlayerEntities, passes received data to the listener, and on
 * the server forwards that data to the other connections. Init must run before matchmaking,
 * because it creates the NetworkMatch component and the receive buffer. LeaveRoom resets m_HostId
 * to -1, which stops the polling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DaldeRio.Networking;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using NetworkPlayer = DaldeRio.Networking.NetworkPlayer;
using NetworkReader = DaldeRio.Networking.NetworkReader;

public class UnityNetworkTransport : MonoBehaviour, ITransport
{
    /// <summary>
    /// Channel ids are set by SetupHost and used for all sends. Received data counts as reliable
    /// only when its channel matches the reliable id.
    /// </summary>
    int myReiliableChannelId;
    int myUnreliableChannelId;

    NetworkPlayer self;
    NetworkMatch match;
    private MatchInfo matchInfo;
    private bool m_MatchJoined;
    /// <summary>
    /// Static, so the IsServer property can be read without an instance. It reflects the last
    /// SetupHost call.
    /// </summary>
    static bool m_IsServer;

    const int k_ServerPort = 25012;
    const int k_MaxMessageSize = 65535;
    /// <summary>
    /// Allocated once in InitTransport and overwritten by every receive, so it holds only the
    /// latest message.
    /// </summary>
    byte[] m_ReceiveBuffer;

    bool m_ConnectionEstablished = false;

    UnityEngine.Networking.NetworkWriter m_Writer;
    UnityEngine.Networking.NetworkReader m_Reader;

    ITransportListener listener;

    /// <summary>
    /// Remote players keyed by transport connection id. On a client the only entry is normally the
    /// server, which is why sends and disconnects use the first key.
    /// </summary>
    Dictionary<int, NetworkPlayer> m_PlayerEntities = new Dictionary<int, NetworkPlayer>();

    /// <summary>
    /// -1 means no host is open, and Update returns at once in that state.
    /// </summary>
    int m_HostId = -1;

    private void InitTransport()
    {
        m_ReceiveBuffer = new byte[k_MaxMessageSize];
        m_Writer = new UnityEngine.Networking.NetworkWriter();
        // The NetworkMatch goes on the game handler's object, not on this component's object.
        match = NetworkGameHandler.Instance.gameObject.AddComponent<NetworkMatch>();
    }


    public void CreateWithInvitationScreen(uint minOpponents, uint maxOppponents, uint variant)
    {
    }

    public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant)
    {
        // Requests page 0 with up to 100 matches. Any result joins matches[0]; an empty or failed
        // listing creates a new match sized by maxOpponents.
        match.ListMatches(0, 100, string.Empty, true, 0, 0, (success, info, matches) =>
        {
            Debug.Log("existing match count: " + matches.Count);
            if (success && matches.Count > 0)
            {
                match.JoinMatch(matches[0].networkId,
                    string.Empty, string.Empty, string.Empty,
                    0, 0, OnQuickMatchJoined);
            }
            else
            {
                match.CreateMatch("myMatch",
                    maxOpponents, true, string.Empty, string.Empty, string.Empty,
                    0, 0, OnQuickMatchCreated);
            }
        });
    }

    void OnQuickMatchCreated(bool success, string extendedinfo, MatchInfo matchInfo)
    {
        if (success)
        {
            this.matchInfo = matchInfo;
            Debug.Log("Match created: networkId: " + matchInfo.networkId + " token: " + matchInfo.accessToken);
            // The access token must be registered before the relay connection in StartServer can
            // use this network id.
            Utility.SetAccessTokenForNetwork(matchInfo.networkId, matchInfo.accessToken);

            StartServer(matchInfo.address, matchInfo.port, matchInfo.networkId, matchInfo.nodeId);
        }
        else
        {
            Debug.LogError("Create match failed: " + extendedinfo);
        }
    }

    void SetupHost(bool isServer)
    {
        m_IsServer = isServer;

        Debug.Log("Initializing network transport");
        NetworkTransport.Init();

        ConnectionConfig config = new ConnectionConfig();
        // AddChannel returns ids in the order channels are added, so the reliable channel is added
        // first.
        myReiliableChannelId = config.AddChannel(QosType.Reliable);
        myUnreliableChannelId = config.AddChannel(QosType.Unreliable);

        // The topology allows at most 4 connections on this host.
        HostTopology topology = new HostTopology(config, 4);
        if (isServer)
        {
            // The server binds the fixed port; a client passes no port and gets one assigned.
            m_HostId = NetworkTransport.AddHost(topology, k_ServerPort);
        }
        else
        {
            m_HostId = NetworkTransport.AddHost(topology);
        }
    }

    void StartServer(string relayIp, int relayPort, NetworkID networkId, NodeID nodeId)
    {
        SetupHost(true);

        byte error;
        // Registers this host with the relay as the match's server. The error result is not
        // checked here.
        NetworkTransport.ConnectAsNetworkHost(m_HostId, relayIp, relayPort, networkId, Utility.GetSourceID(), nodeId, out error);
    }

    void OnQuickMatchJoined(bool success, string extendedinfo, MatchInfo responsedata)
    {
        if (success)
        {
            Debug.Log("Join match succeeded");
            Utility.SetAccessTokenForNetwork(responsedata.networkId, responsedata.accessToken);
            // The match info is kept so Update can reconnect to the same relay after a disconnect.
            m_MatchJoined = true;

            matchInfo = responsedata;
            Debug.Log("Connecting to Address:" + matchInfo.address + " Port:" + matchInfo.port + " NetworKID: " + matchInfo.networkId + " NodeID: " + matchInfo.nodeId);
            StartCoroutine(ConnectThroughRelay(matchInfo.address, matchInfo.port, matchInfo.networkId, matchInfo.nodeId));
        }
        else
        {
            Debug.LogError("Join match failed: " + extendedinfo);
        }
    }

    IEnumerator ConnectThroughRelay(string relayIp, int relayPort, NetworkID networkId, NodeID nodeId)
    {
        SetupHost(false);
        int connectionId = 0;
        // ConnectToNetworkPeer returns 0 while no connection id is assigned. The loop retries
        // every 0.3 seconds until it gets a nonzero id, waiting once more before the coroutine
        // ends.
        while (connectionId == 0)
        {
            Debug.Log("Reconnecting...");
            byte error;
            connectionId = NetworkTransport.ConnectToNetworkPeer(
                m_HostId, relayIp, relayPort, 0, 0, networkId, Utility.GetSourceID(), nodeId, out error);
            yield return new WaitForSeconds(0.3f);
        }
        Debug.Log("Connection id: " + connectionId);
    }

    public void AcceptFromInbox()
    {
    }

    public void AcceptInvitation(string invitationId)
    {
    }

    public void SendMessageToAll(bool isReliable, byte[] data, int opCode = 1)
    {
        // A server broadcasts to every registered connection. A client sends only to its first
        // entry, the server, which relays the data onward in Update. A client with no entries
        // sends nothing.
        if (IsServer)
        {
            foreach (int connectionId in m_PlayerEntities.Keys)
            {
                byte error;
                NetworkTransport.Send(m_HostId, connectionId, myReiliableChannelId, data, data.Length, out error);
                var err = (NetworkError)error;
                if (err != NetworkError.Ok)
                {
                    Debug.Log("SendMessageToAll Error is: " + err);
                }
            }
        }
        else
        {
            if (m_PlayerEntities.Count > 0)
            {
                byte error;
                NetworkTransport.Send(m_HostId, m_PlayerEntities.Keys.First(), myReiliableChannelId, data, data.Length, out error);
                var err = (NetworkError)error;
                if (err != NetworkError.Ok)
                {
                    Debug.Log("SendMessageToAll Error is: " + err);
                }
            }
        }
    }

    public void SendMessageToPeer(int peerId, bool isReliable, byte[] data)
    {

    }

    public void SendMessageToPeer(int connectionId , bool isReliable, byte[] data, int dataLength)
    {
        byte error;
        NetworkTransport.Send(m_HostId, connectionId, myReiliableChannelId, data, dataLength, out error);
        var err = (NetworkError)error;
        if (err != NetworkError.Ok)
        {
            Debug.Log("SendMessageToAll Error is: " + err);
        }
    }

    public void LeaveRoom()
    {
        byte error = 0;
        if (IsServer)
        {
            // The server drops its relay registration and removes the host. A client only
            // disconnects from the server connection.
            NetworkTransport.DisconnectNetworkHost(m_HostId, out error);
            NetworkTransport.RemoveHost(m_HostId);
        }
        else
        {
            if (m_PlayerEntities.Count > 0)
            {
                NetworkTransport.Disconnect(m_HostId, m_PlayerEntities.First().Key, out error);
            }
        }

        m_PlayerEntities.Clear();

        // The listener is notified before m_HostId is reset, so an Update loop that triggered this
        // call stops at its while check.
        listener.OnLeftRoom();
        m_HostId = -1;
        UnityEngine.Network.Disconnect(0);

        Debug.Log("Host disconnected " + (NetworkError)error);
    }

    public bool isReady()
    {
        return true;
    }

    public NetworkPlayer GetSelf()
    {
        if (self == null)
        {
            self = new NetworkPlayer();
            // Built lazily from the legacy Network player guid with the flag set to true, unlike
            // remote entries, which get false.
            self.SetNetworkPlayer(UnityEngine.Network.player.guid, true, null);
        }

        return self;
    }

    public NetworkPlayer GetParticipant(string participantId)
    {
        NetworkPlayer entity;
        // Participant ids are decimal connection ids as produced in Update. A non-numeric id makes
        // int.Parse throw. An unknown id logs an error and returns null.
        if (m_PlayerEntities.TryGetValue(int.Parse(participantId), out entity))
        {
            return entity;
        }
        else
        {
            Debug.LogError("No such participant: " + participantId);
        }

        return null;
    }

    public NetworkPlayer AddParticipantIfDoesNotExist(int connectionId)
    {
        Debug.LogWarning("Connected m_ConnectionId: " + connectionId);
        // Returns the newly added entry, or null when the connection was already registered.
        NetworkPlayer entity = null;
        if (!m_PlayerEntities.ContainsKey(connectionId))
        {
            entity = new NetworkPlayer();
            entity.SetNetworkPlayer(connectionId.ToString(), false, null);
            m_PlayerEntities.Add(connectionId, entity);
        }

        return entity;
    }

    public List<NetworkPlayer> GetConnectedParticipants()
    {
        List<NetworkPlayer> list = new List<NetworkPlayer>();
        list.AddRange(m_PlayerEntities.Values);
        // Remote participants come first, with the local player appended last.
        list.Add(GetSelf());
        return list;
    }

    public void Init(ITransportListener transportListener)
    {
        listener = transportListener;
        InitTransport();
    }

    IEnumerator LoginDelayed(Action<bool> mAuthCallback)
    {
        // Waits one frame, then always reports success; the silent flag is not consulted.
        yield return null;

        mAuthCallback(true);
    }

    public void Authorize(bool silent, Action<bool> mAuthCallback)
    {
        StartCoroutine(LoginDelayed(mAuthCallback));
    }

    public void HasInvitations(Action<bool> callback)
    {
        callback(false);
    }

    #region LOGGING

    public Action<string> onLogEvent { get; set; }

    #endregion LOGGING

    void Update()
    {
        if (m_HostId == -1)
            return;



        var recNetworkEvent = NetworkEventType.Nothing;
        int connectionId, channelId, receivedSize;
        byte error;

        {
            // Relay-level connect and disconnect events are read once per frame and only logged.
            recNetworkEvent = NetworkTransport.ReceiveRelayEventFromHost(m_HostId, out error);
            if (recNetworkEvent == NetworkEventType.ConnectEvent)
            {
                Debug.Log("Relay server connected");
            }
            if (recNetworkEvent == NetworkEventType.DisconnectEvent)
            {
                Debug.Log("Relay server disconnected");
            }
        }

        // Drains every queued event this frame. It stops on Nothing, or when a listener callback
        // has reset the host to -1 through LeaveRoom.
        do
        {
        recNetworkEvent = NetworkTransport.ReceiveFromHost(m_HostId, out connectionId, out channelId, m_ReceiveBuffer, m_ReceiveBuffer.Length, out receivedSize, out error);

        if ((NetworkError)error != NetworkError.Ok)
        {
            Debug.LogError("Error while receiveing network message: " + (NetworkError)error);
        }

        switch (recNetworkEvent)
        {
            case NetworkEventType.ConnectEvent:
                Debug.Log("Connected through relay, ConnectionID:" + connectionId + " ChannelID:" + channelId);
                m_ConnectionEstablished = true;

                listener.OnRoomConnected(true);

                // Each object currently spawned locally is sent to the new connection as a spawn
                // message, so a late joiner receives existing objects. This also happens on a
                // client whose connection to the server just opened.
                foreach (var key in NetworkGameObjects.Instance.SpawnedObjIdWithPrefabIdx.Keys)
                {
                    var gameObject = NetworkGameObjects.Instance.CurrentlySpawnedObejcts[key].gameObject;

                    byte[] message = NetworkGameObjects.GetSpawnMessage(NetworkGameObjects.Instance.networkPrefabs[NetworkGameObjects.Instance.SpawnedObjIdWithPrefabIdx[key]],
                        key,
                        gameObject.transform.position,
                        gameObject.transform.rotation);

                    SendMessageToPeer(connectionId, true, message, message.Length);
                }
                // The connection is registered only after the spawn messages, so broadcasts made
                // while sending them do not reach it.
                AddParticipantIfDoesNotExist(connectionId);
                break;
            case NetworkEventType.DataEvent:
                m_Reader = new UnityEngine.Networking.NetworkReader(m_ReceiveBuffer);
                // The reader wraps the whole buffer from offset 0, and receivedSize is not passed
                // along. The sender id is the connection id as a string, matching GetParticipant.
                listener.OnRealTimeMessageReceived(channelId == myReiliableChannelId, "" + connectionId, new NetworkReader(m_ReceiveBuffer, 0));

                if (IsServer)
                {
                    foreach (var kpv in m_PlayerEntities)
                    {
                        if (kpv.Key != connectionId)
                        {
                            // The server forwards exactly receivedSize bytes to every connection
                            // except the sender, so clients reach each other only through the
                            // server.
                            SendMessageToPeer(kpv.Key, false, m_ReceiveBuffer, receivedSize);
                        }
                    }
                }
                break;
            case NetworkEventType.DisconnectEvent:
                Debug.Log("Connection disconnected, ConnectionID:" + connectionId);

                m_PlayerEntities.Remove(connectionId);

                if(!IsServer)
                {
                    Debug.LogWarning("You have been disconnected !");
                    m_ConnectionEstablished = false;
                    // A disconnected client restarts the relay connection with the stored match
                    // info, and SetupHost opens a new host. A server only drops the entry.
                    StartCoroutine(ConnectThroughRelay(matchInfo.address, matchInfo.port, matchInfo.networkId, matchInfo.nodeId));
                }

                break;
        }
        } while (recNetworkEvent != NetworkEventType.Nothing && m_HostId != -1);
    }

    public static bool IsServer
    {
        get
        {
            return m_IsServer;
        }
    }

    public string MatchID { get { return null; } set { } }

    public static ITransport Realtime(NetworkGameHandler networkGameHandler)
    {
        // Adds the transport as a component on the handler's object; Init must still be called on
        // the result.
        return networkGameHandler.gameObject.AddComponent<UnityNetworkTransport>();
    }
}
