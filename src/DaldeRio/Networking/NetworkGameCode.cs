namespace DaldeRio.Networking {
    /// <summary>
    /// The ship messages a player sends to the real-time server. They are the server's own
    /// opcodes, because PiratesNetworkGameHandler.SendMessageToServer only forwards those.
    /// </summary>
    public enum NetworkGameCode {
        ShipSync = (int)ReservedRPC.NetMessageType.PLAYER_SYNC,
        ShootShip = (int)ReservedRPC.NetMessageType.PLAYER_FIRE,
    }
}
