using GameSparks.RT;
using UnityEngine;

namespace DaldeRio.Networking
{
    /// <summary>
    /// The interface for a class that will handle the callbacks and responses from the
    /// ITransport which is our interface to have different types of transport layers.
    /// Network manager implements this for our sample.
    /// </summary>
    public interface ITransportListener
    {
        /// <summary>
        /// Updates the progress percentage of room setup and invitation acceptance.
        /// </summary>
        /// <param name="percent">The percentage of progress loaded between 0 and 100.</param>
        void OnRoomSetupProgress(float percent);

        /// <summary>
        /// Called when the room is connected as a result of create or accepting an invitation
        /// otherwise returns a boolean for failure.
        /// </summary>
        /// <param name="success">Indicates if this client connected successfully or not.</param>
        void OnRoomConnected(bool success);

        /// <summary>
        /// Called when we left the room.
        /// </summary>
        void OnLeftRoom();

        /// <summary>
        /// Called when a participant has left the room.
        /// </summary>
        /// <param name="participant">The local network player instance that represents this client
        /// peer. In our case its the participant removed.</param>
        void OnParticipantLeft(NetworkPlayer participant);

        /// <summary>
        /// Called when a new set of peers connect to the room.
        /// </summary>
        /// <param name="participantIds">The list of peers/participants that connected
        /// in an array.</param>
        void OnPeersConnected(string[] participantIds);

        /// <summary>
        /// Called when a set of peers connect to the room and super connection methods using
        /// firebase the ping connection methods are used.
        /// </summary>
        /// <param name="peerID">The peer id of the new peer in our case its the peer connected
        /// to Firebase.</param>
        void OnPeerConnected(string peerID);

        /// <summary>
        /// Called when peers leave the room.
        /// </summary>
        /// <param name="participantIds">The list of peers/participants that left in an array</param>
        void OnPeersDisconnected(string[] participantIds);

        /// <summary>
        /// Called when a set of peers disconnect to the room and super connection methods using
        /// firebase the ping connection methods are used.
        /// </summary>
        /// <param name="peerID">The peer id of the new peer in our case its the peer disconnected
        /// to Firebase.</param>
        void OnPeerDisconnected(string peerID);

        /// <summary>
        /// Event for when data comes in from the network (a peer has sent us a networked message).
        /// </summary>
        /// <param name="isReliable">The property to indicate if the message is reliable or not.</param>
        /// <param name="senderId">The participant id (PeerID) of the sender of the message.</param>
        /// <param name="data">The actual data that is being sent by the field above ready to be
        /// handed off to our network communication layer for processing.</param>
        void OnRealTimeMessageReceived(bool isReliable, string senderId, NetworkReader data);

        /// <summary>
        /// This overload carries a GameSparks RTPacket instead of a NetworkReader. Both overloads
        /// share a name and their first two parameters, so every implementer must provide both,
        /// even if the transport in use only ever calls one. The sender id arrives as a string,
        /// while ITransport.SendMessageToPeer addresses peers by int. A reply to this sender
        /// therefore needs a conversion. Keep handling consistent between the two overloads so the
        /// same message kind behaves alike whichever path it arrives on.
        /// </summary>
        void OnRealTimeMessageReceived(bool isReliable, string senderId, RTPacket data);
    }
}
