namespace DaldeRio.Networking
{
    /// <summary>
    /// Wraps or describes a set of types of message events we can have that are realted 
    /// to the network. This is not a real class as its just a class of bytes that serve as our
    /// magic numbers so names are preserved.
    /// </summary>
    public static class MessageConstants
    {
        /// <summary>
        /// Codes are grouped in ranges: 25s for transforms, 50 for RPC, 100s for objects, 200s for
        /// scene and clock. Any new code must use a byte not already taken here.
        /// </summary>
        public const byte SYNCTRANSFORM = 25;
        public const byte FIRECOMMAND = 26;

        public const byte RPCCALL = 50;

        public const byte SPAWNOBJECT = 100;
        public const byte DESTROYOBJECT = 101;
        public const byte OBJECTRPC = 102;

        public const byte LOADGAMESCENE = 200;
        public const byte CONNECTEDTOGAME = 201;

        public const byte CALCSERVERDELTA = 202;
        public const byte SYNCCLOCK = 203;

        public const byte STARTTIMER = 204;
        public const byte ENDTIMER = 205;
    }
}
