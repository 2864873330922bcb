using GameSparks.RT;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DaldeRio.Networking
{
    /// <summary>
    /// This is the interface that classes implement to provide the manager and chosen transport
    /// capabilities within this framework.
    /// </summary>
    public interface ITransport
    {
        /// <summary>
        /// This method creates a room for multiplayer. In the case of the GPGS interface that we have we'll want
        /// to show the invitation screen to allow players to invite other players.
        /// </summary>
        /// <param name="minOpponents">The minimum number of peers (excluding the creator/local player)
        /// that allowed in the room to start playing.</param>
        /// <param name="maxOppponents">The maximum number of peers (excluding the creator/local player)
        /// that can be in this room at any given time.</param>
        /// <param name="variant">A variant on multiplayer rules. This is not used by our class but
        /// feel free to extend/modify. This could be based on building maps in the same room while moving
        /// different elements in the map. Just an idea.</param>
        void CreateWithInvitationScreen(uint minOpponents, uint maxOppponents, uint variant);

        /// <summary>
        /// This method will create a quick game for the players. In this case matchmaking will take
        /// this local player and then automatically choose the number of players "range" of players
        /// required based on the rules.
        /// </summary>
        /// <param name="minOpponents">The minimum number of peers (excluding the creator/local player)
        /// that allowed in the room to start playing.</param>
        /// <param name="maxOpponents">The maximum number of peers (excluding the creator/local player)
        /// that can be in this room at any given time.</param>
        /// <param name="variant">A variant on multiplayer rules. This is not used by our class but
        /// feel free to extend/modify. This could be based on building maps in the same room while moving
        /// different elements in the map. Just an idea.</param>
        void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant);

        /// <summary>
        /// Attempts to join an already created room using the inbox of invites that we accept from.
        /// </summary>
        void AcceptFromInbox();

        /// <summary>
        /// Similar to the method above this attempts to join a room by using the players available set
        /// of open matches to join the master server with.
        /// </summary>
        /// <param name="invitationId">The id of the room that is currently "open" and accepting
        /// additional players.</param>
        void AcceptInvitation(string invitationId);

        /// <summary>
        /// Sends a message to all peers in the currently active match.
        /// </summary>
        /// <param name="isReliable">Indicates if the message should be sent reliably or not, no guarantees there.</param>
        /// <param name="data">The stream of data that is being sent over UDP/TCP depends on implementation
        /// to the other peers in the match. This is generally treated as a peek at the peer's screen
        /// in their OnMessageReceived callback.</param>
        void SendMessageToAll(bool isReliable, byte[] data, int opCode = 1);

        /// <summary>
        /// Sends a message to the specified peer in the currently active match.
        /// </summary>
        /// <param name="peerId">The id of the peer to send to.</param>
        /// <param name="isReliable">Indicates if the message should be sent reliably or not, no guarantees there.</param>
        /// <param name="data">The stream of data that is being sent over UDP/TCP depends on implementation
        /// to the other peers in the match. This is generally treated as a peek at the peer's screen
        /// in their OnMessageReceived callback.</param>
        void SendMessageToPeer(int peerId, bool isReliable, byte[] data);

        /// <summary>
        /// Leaves the room completely and disconnects the client.
        /// </summary>
        void LeaveRoom();

        /// <summary>
        /// Indicates if currently in a room otherwise.
        /// </summary>
        /// <returns></returns>
        bool isReady();

        /// <summary>
        /// Gets local player details as a NetworkPlayer object.
        /// </summary>
        /// <returns></returns>
        NetworkPlayer GetSelf();

        /// <summary>
        /// Gets a given network player by their participant id.
        /// </summary>
        /// <param name="participantId">The GPGS id of the participant/peer to get the
        /// network player for.</param>
        /// <returns></returns>
        NetworkPlayer GetParticipant(string participantId);

        /// <summary>
        /// Gets all participants/peers in the active room.
        /// </summary>
        /// <returns></returns>
        List<NetworkPlayer> GetConnectedParticipants();

        /// <summary>
        /// Takes the listener that receives the room, peer and message callbacks. The create and
        /// join methods return void and report their results through ITransportListener, so set the
        /// listener before calling any of them.
        /// </summary>
        void Init(ITransportListener listener);

        /// <summary>
        /// Sign-in is asynchronous, so the result arrives as a bool through the callback rather
        /// than as a return value. The silent flag is handed to the implementation, which decides
        /// whether any prompt appears.
        /// </summary>
        void Authorize(bool silent, Action<bool> mAuthCallback);
        /// <summary>
        /// This is also asynchronous. The callback receives whether invitations are waiting, which
        /// can decide between AcceptFromInbox and creating a new room.
        /// </summary>
        void HasInvitations(Action<bool> callback);

        /// <summary>
        /// This is a settable delegate property, so assigning it with = replaces any earlier
        /// handler instead of adding one. It can also hold null, so check it before invoking.
        /// </summary>
        Action<string> onLogEvent { get; set; }
        /// <summary>
        /// Both the transport and outside callers can set this. It is a plain string, so null or
        /// empty is possible when no match is active.
        /// </summary>
        string MatchID { get; set; }
    }
}
