// Stand-in for GameSparksRTUnity (GameSparks real-time SDK component): the peers of one match in this process pass packets to each other.
using System;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Core;
using GameSparks.RT;
using UnityEngine;

/// <summary>
/// One real-time peer. Configure hands it a found match; Connect joins that match's session as
/// a participant; packets and connect/leave notices reach the other peers on the next frame.
/// Packets addressed to peer 0 (the real-time server) are echoed by the stand-in server to
/// every peer of the session, the sender included; packets with no target go to every other
/// peer; other targets go to those peers.
/// </summary>
public class GameSparksRTUnity : MonoBehaviour
{
    private class Session
    {
        public MatchFoundMessage Match;
        public readonly List<GameSparksRTUnity> Peers = new List<GameSparksRTUnity>();
    }

    private static readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
    private static GameSparksRTUnity instance;

    /// <summary>
    /// The participant id this peer connects as. When null, the player this process last
    /// authenticated or registered as. A test sets it on a second peer to play another player.
    /// </summary>
    public string UserId;

    private MatchFoundMessage match;
    private Action<int> onPlayerConnect;
    private Action<int> onPlayerDisconnect;
    private Action<bool> onReady;
    private Action<RTPacket> onPacket;
    private Session session;
    private int peerId;

    public static GameSparksRTUnity Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("GameSparksRTUnity");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<GameSparksRTUnity>();
            }
            return instance;
        }
    }

    /// <summary>The peer ids connected to this peer's session, its own included.</summary>
    public IEnumerable<int> ActivePeers
    {
        get
        {
            var peers = new List<int>();
            if (session != null)
                foreach (GameSparksRTUnity peer in session.Peers)
                    peers.Add(peer.peerId);
            return peers;
        }
    }

    public void Configure(MatchFoundMessage message, Action<int> onPlayerConnect, Action<int> onPlayerDisconnect,
        Action<bool> onReady, Action<RTPacket> onPacket)
    {
        Disconnect();
        match = message;
        this.onPlayerConnect = onPlayerConnect;
        this.onPlayerDisconnect = onPlayerDisconnect;
        this.onReady = onReady;
        this.onPacket = onPacket;
    }

    public void Connect()
    {
        if (session != null)
            return;
        if (match == null)
        {
            Debug.LogWarning("GameSparksRTUnity: Connect called before Configure");
            return;
        }

        string user = UserId ?? GS.SessionUserId;
        MatchFoundMessage._Participant self = null;
        foreach (MatchFoundMessage._Participant participant in match.Participants)
            if (participant.Id == user)
                self = participant;

        Session joined;
        if (self == null || !sessions.TryGetValue(match.MatchId, out joined)
            || joined.Peers.Exists(p => p.peerId == self.PeerId.Value))
        {
            Action<bool> failed = onReady;
            GSLoop.Post(() => { if (failed != null) failed(false); });
            return;
        }

        session = joined;
        peerId = self.PeerId.Value;
        var others = new List<GameSparksRTUnity>(joined.Peers);
        joined.Peers.Add(this);

        GSLoop.Post(() => { if (session == joined && onReady != null) onReady(true); });
        int newPeer = peerId;
        foreach (GameSparksRTUnity other in others)
        {
            GameSparksRTUnity peer = other;
            GSLoop.Post(() =>
            {
                if (peer != null && peer.session == joined && peer.onPlayerConnect != null)
                    peer.onPlayerConnect(newPeer);
            });
        }
    }

    public void Disconnect()
    {
        if (session == null)
            return;
        Session left = session;
        int leavingPeer = peerId;
        left.Peers.Remove(this);
        session = null;
        foreach (GameSparksRTUnity other in left.Peers)
        {
            GameSparksRTUnity peer = other;
            GSLoop.Post(() =>
            {
                if (peer != null && peer.session == left && peer.onPlayerDisconnect != null)
                    peer.onPlayerDisconnect(leavingPeer);
            });
        }
    }

    public void SendData(int opCode, GameSparksRT.DeliveryIntent intent, RTData data, params int[] targetPlayers)
    {
        Deliver(opCode, data != null ? data.Copy() : new RTData(), null, targetPlayers);
    }

    /// <summary>Returns the number of bytes sent, 0 when not connected.</summary>
    public int SendBytes(int opCode, GameSparksRT.DeliveryIntent intent, ArraySegment<byte> payload, params int[] targetPlayers)
    {
        if (session == null)
            return 0;
        var bytes = new byte[payload.Count];
        if (payload.Count > 0)
            Array.Copy(payload.Array, payload.Offset, bytes, 0, payload.Count);
        Deliver(opCode, null, bytes, targetPlayers);
        return bytes.Length;
    }

    private void Deliver(int opCode, RTData data, byte[] bytes, int[] targetPlayers)
    {
        if (session == null)
        {
            Debug.LogWarning("GameSparksRTUnity: not connected, packet " + opCode + " dropped");
            return;
        }

        var recipients = new List<GameSparksRTUnity>();
        if (targetPlayers == null || targetPlayers.Length == 0)
        {
            foreach (GameSparksRTUnity peer in session.Peers)
                if (peer != this)
                    recipients.Add(peer);
        }
        else
        {
            foreach (int target in targetPlayers)
                foreach (GameSparksRTUnity peer in session.Peers)
                    if ((target == 0 || peer.peerId == target) && !recipients.Contains(peer))
                        recipients.Add(peer);
        }

        Session from = session;
        int sender = peerId;
        foreach (GameSparksRTUnity recipient in recipients)
        {
            GameSparksRTUnity peer = recipient;
            RTData copy = data != null ? data.Copy() : null;
            GSLoop.Post(() =>
            {
                if (peer != null && peer.session == from && peer.onPacket != null)
                    peer.onPacket(new RTPacket(opCode, sender, copy, bytes));
            });
        }
    }

    private void OnDestroy()
    {
        Disconnect();
        if (instance == this)
            instance = null;
    }

    internal static void OpenSession(MatchFoundMessage message)
    {
        var session = new Session();
        session.Match = message;
        sessions[message.MatchId] = session;
    }

    internal static void ResetSessions()
    {
        sessions.Clear();
        instance = null;
    }
}
