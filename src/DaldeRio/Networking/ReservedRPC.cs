namespace DaldeRio.Networking {
    /// <summary>
    /// Opcodes the game and the real-time server agree on. They are sent as the opcode of a
    /// real-time packet, and START_ACK also as the first byte of a byte message, so none may equal
    /// a MessageConstants byte. Opcode 1 is left to the byte messages of
    /// NetworkGameHandler.SendMessageToAll.
    /// </summary>
    public static class ReservedRPC {
        public enum NetMessageType {
            /// <summary>Client to server: the game scene is loaded.</summary>
            START_ACK = 2,
            /// <summary>Server to client: every player is in; field 1 is the scene index.</summary>
            START_READY = 3,
            /// <summary>Client to server and back: field 1 is the send time (epoch ms).</summary>
            SEND_TIMESTAMP = 4,
            /// <summary>Server to client: field 1 is the server time.</summary>
            TIME_SYNC = 5,
            /// <summary>Server to client: field 1 is the start time, field 2 the match length (ms).</summary>
            TIME_START = 6,
            /// <summary>Server to client: the match time is up.</summary>
            TIME_END = 7,
            /// <summary>Ship state, echoed by the server to every player.</summary>
            PLAYER_SYNC = 8,
            /// <summary>A broadside, echoed by the server to every player.</summary>
            PLAYER_FIRE = 9,
        }
    }
}
