// Stand-in for Unity's UNet LLAPI settings and codes (UnityEngine.Networking: QosType, ConnectionConfig, HostTopology, NetworkError, NetworkEventType, Utility) and the legacy NetworkWriter/NetworkReader.
using System.Collections.Generic;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    public enum QosType
    {
        Unreliable = 0,
        UnreliableFragmented = 1,
        UnreliableSequenced = 2,
        Reliable = 3,
        ReliableFragmented = 4,
        ReliableSequenced = 5
    }

    public enum NetworkError
    {
        Ok = 0,
        WrongHost = 1,
        WrongConnection = 2,
        WrongChannel = 3,
        NoResources = 4,
        BadMessage = 5,
        Timeout = 6,
        MessageToLong = 7,
        WrongOperation = 8,
        VersionMismatch = 9,
        CRCMismatch = 10,
        DNSFailure = 11,
        UsageError = 12
    }

    public enum NetworkEventType
    {
        DataEvent = 0,
        ConnectEvent = 1,
        DisconnectEvent = 2,
        Nothing = 3,
        BroadcastEvent = 4
    }

    public class ConnectionConfig
    {
        readonly List<QosType> m_Channels = new List<QosType>();

        /// <summary>Adds a channel and returns its id (0, 1, ...).</summary>
        public byte AddChannel(QosType value)
        {
            if (m_Channels.Count > 255)
                throw new System.ArgumentOutOfRangeException("Channels Count should be less than 256");
            m_Channels.Add(value);
            return (byte)(m_Channels.Count - 1);
        }

        public int ChannelCount { get { return m_Channels.Count; } }
    }

    public class HostTopology
    {
        readonly ConnectionConfig m_DefConfig;
        readonly int m_MaxDefConnections;

        public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections)
        {
            if (defaultConfig == null)
                throw new System.NullReferenceException("config is not defined");
            if (maxDefaultConnections <= 0)
                throw new System.ArgumentOutOfRangeException("maxDefaultConnections", "Number of connections should be > 0");
            m_DefConfig = defaultConfig;
            m_MaxDefConnections = maxDefaultConnections;
        }

        public ConnectionConfig DefaultConfig { get { return m_DefConfig; } }
        public int MaxDefaultConnections { get { return m_MaxDefConnections; } }
    }

    public static class Utility
    {
        static Utility() { EngineHooks.Ensure(); }

        static SourceID s_SourceId = SourceID.Invalid;
        static readonly Dictionary<NetworkID, NetworkAccessToken> s_Tokens = new Dictionary<NetworkID, NetworkAccessToken>();

        /// <summary>This process's id towards the relay (made once per run).</summary>
        public static SourceID GetSourceID()
        {
            if (s_SourceId == SourceID.Invalid)
            {
                byte[] bytes = System.Guid.NewGuid().ToByteArray();
                s_SourceId = (SourceID)(System.BitConverter.ToUInt64(bytes, 0) & 0x7FFFFFFFFFFFFFFFUL);
            }
            return s_SourceId;
        }

        public static void SetAccessTokenForNetwork(NetworkID netId, NetworkAccessToken accessToken)
        {
            s_Tokens[netId] = accessToken;
        }

        internal static void Reset()
        {
            s_Tokens.Clear();
        }
    }

    /// <summary>UNet's HLAPI writer; the game only creates one (its own DaldeRio writer does the writing).</summary>
    public class NetworkWriter
    {
        public NetworkWriter()
        {
        }
    }

    /// <summary>UNet's HLAPI reader over a buffer; the game only creates one.</summary>
    public class NetworkReader
    {
        /// <summary>
        /// The buffer is ignored here, so this reader holds no data. Unity's NetworkReader reads
        /// from the buffer it is given.
        /// </summary>
        public NetworkReader(byte[] buffer)
        {
        }
    }
}
