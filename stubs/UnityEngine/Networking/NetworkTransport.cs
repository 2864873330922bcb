// Stand-in for Unity's UNet low-level NetworkTransport over an in-process loopback: hosts, relay registrations and connections live in memory, so hosts in one process connect and exchange bytes.
using System.Collections.Generic;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    public static class NetworkTransport
    {
        static NetworkTransport() { EngineHooks.Ensure(); }

        struct Event
        {
            public NetworkEventType type;
            public int connectionId;
            public int channelId;
            public byte[] data;
        }

        struct Link
        {
            public int peerHost;
            public int peerConnection;
        }

        class Host
        {
            public int id;
            public int port;
            public HostTopology topology;
            public int nextConnection = 1;
            public readonly Dictionary<int, Link> connections = new Dictionary<int, Link>();
            public readonly Queue<Event> events = new Queue<Event>();
            public readonly Queue<NetworkEventType> relayEvents = new Queue<NetworkEventType>();
            public bool hasNetwork;
            public NetworkID network;
        }

        const int k_FirstEphemeralPort = 49152;

        static readonly Dictionary<int, Host> s_Hosts = new Dictionary<int, Host>();
        static readonly Dictionary<NetworkID, int> s_NetworkHosts = new Dictionary<NetworkID, int>();
        static int s_NextHostId;
        static int s_NextPort = k_FirstEphemeralPort;
        static bool s_Initialized;

        public static void Init()
        {
            s_Initialized = true;
        }

        /// <summary>Closes every host and connection.</summary>
        public static void Shutdown()
        {
            s_Hosts.Clear();
            s_NetworkHosts.Clear();
            s_NextHostId = 0;
            s_NextPort = k_FirstEphemeralPort;
            s_Initialized = false;
        }

        public static int AddHost(HostTopology topology)
        {
            return AddHost(topology, 0, null);
        }

        public static int AddHost(HostTopology topology, int port)
        {
            return AddHost(topology, port, null);
        }

        /// <summary>Opens a host on the port (0 = any free one); -1 when the port is taken.</summary>
        public static int AddHost(HostTopology topology, int port, string ip)
        {
            if (!s_Initialized)
                throw new System.InvalidOperationException("NetworkTransport.Init() must be called before adding hosts.");
            if (topology == null)
                throw new System.NullReferenceException("topology is not defined");
            if (port == 0)
            {
                while (PortInUse(s_NextPort))
                    s_NextPort++;
                port = s_NextPort++;
            }
            else if (PortInUse(port))
            {
                Debug.LogError("Cannot open socket on port: " + port);
                return -1;
            }
            Host host = new Host();
            host.id = s_NextHostId++;
            host.port = port;
            host.topology = topology;
            s_Hosts[host.id] = host;
            return host.id;
        }

        static bool PortInUse(int port)
        {
            foreach (Host h in s_Hosts.Values)
                if (h.port == port)
                    return true;
            return false;
        }

        /// <summary>Registers the host at the relay as the host of the network (match).</summary>
        public static void ConnectAsNetworkHost(int hostId, string address, int port, NetworkID network, SourceID source, NodeID node, out byte error)
        {
            Host host;
            if (!s_Hosts.TryGetValue(hostId, out host))
            {
                error = (byte)NetworkError.WrongHost;
                return;
            }
            host.hasNetwork = true;
            host.network = network;
            s_NetworkHosts[network] = hostId;
            host.relayEvents.Enqueue(NetworkEventType.ConnectEvent);
            error = (byte)NetworkError.Ok;
        }

        /// <summary>Closes the host's relay registration and all its connections (peers get a DisconnectEvent), and frees its port.</summary>
        public static void DisconnectNetworkHost(int hostId, out byte error)
        {
            Host host;
            if (!s_Hosts.TryGetValue(hostId, out host))
            {
                error = (byte)NetworkError.WrongHost;
                return;
            }
            CloseHost(host);
            error = (byte)NetworkError.Ok;
        }

        /// <summary>Closes the host and frees its port; false when there is no such host.</summary>
        public static bool RemoveHost(int hostId)
        {
            Host host;
            if (!s_Hosts.TryGetValue(hostId, out host))
                return false;
            CloseHost(host);
            return true;
        }

        static void CloseHost(Host host)
        {
            foreach (int connectionId in new List<int>(host.connections.Keys))
                Drop(host, connectionId, false);
            if (host.hasNetwork)
            {
                int registered;
                if (s_NetworkHosts.TryGetValue(host.network, out registered) && registered == host.id)
                    s_NetworkHosts.Remove(host.network);
                // Closing a host here also deletes its match from the in-memory matchmaker. In
                // Unity, removing a transport host does not change the matchmaking service's list.
                Match.NetworkMatch.RemoveMatch(host.network);
                host.hasNetwork = false;
            }
            s_Hosts.Remove(host.id);
        }

        /// <summary>
        /// Connects through the relay to the host of the network. Returns the new connection id (both sides
        /// get a ConnectEvent), or 0 when no host serves that network or it is full.
        /// </summary>
        public static int ConnectToNetworkPeer(int hostId, string address, int port, int exceptionConnectionId, int relaySlotId, NetworkID network, SourceID source, NodeID node, out byte error)
        {
            Host client;
            if (!s_Hosts.TryGetValue(hostId, out client))
            {
                error = (byte)NetworkError.WrongHost;
                return 0;
            }
            int serverId;
            Host server;
            if (!s_NetworkHosts.TryGetValue(network, out serverId) || !s_Hosts.TryGetValue(serverId, out server) || server == client)
            {
                error = (byte)NetworkError.Timeout;
                return 0;
            }
            if (server.connections.Count >= server.topology.MaxDefaultConnections || client.connections.Count >= client.topology.MaxDefaultConnections)
            {
                error = (byte)NetworkError.NoResources;
                return 0;
            }
            int clientConnection = client.nextConnection++;
            int serverConnection = server.nextConnection++;
            client.connections[clientConnection] = new Link { peerHost = server.id, peerConnection = serverConnection };
            server.connections[serverConnection] = new Link { peerHost = client.id, peerConnection = clientConnection };
            client.relayEvents.Enqueue(NetworkEventType.ConnectEvent);
            client.events.Enqueue(new Event { type = NetworkEventType.ConnectEvent, connectionId = clientConnection });
            server.events.Enqueue(new Event { type = NetworkEventType.ConnectEvent, connectionId = serverConnection });
            error = (byte)NetworkError.Ok;
            return clientConnection;
        }

        /// <summary>Copies the bytes to the peer of the connection, which receives a DataEvent.</summary>
        public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
        {
            Host host;
            if (!s_Hosts.TryGetValue(hostId, out host))
            {
                error = (byte)NetworkError.WrongHost;
                return false;
            }
            Link link;
            if (!host.connections.TryGetValue(connectionId, out link))
            {
                error = (byte)NetworkError.WrongConnection;
                return false;
            }
            if (channelId < 0 || channelId >= host.topology.DefaultConfig.ChannelCount)
            {
                error = (byte)NetworkError.WrongChannel;
                return false;
            }
            if (buffer == null || size < 0 || size > buffer.Length)
            {
                error = (byte)NetworkError.BadMessage;
                return false;
            }
            Host peer;
            if (!s_Hosts.TryGetValue(link.peerHost, out peer))
            {
                error = (byte)NetworkError.WrongConnection;
                return false;
            }
            byte[] data = new byte[size];
            System.Array.Copy(buffer, data, size);
            peer.events.Enqueue(new Event { type = NetworkEventType.DataEvent, connectionId = link.peerConnection, channelId = channelId, data = data });
            error = (byte)NetworkError.Ok;
            return true;
        }

        /// <summary>Closes the connection; both sides get a DisconnectEvent.</summary>
        public static bool Disconnect(int hostId, int connectionId, out byte error)
        {
            Host host;
            if (!s_Hosts.TryGetValue(hostId, out host))
            {
                error = (byte)NetworkError.WrongHost;
                return false;
            }
            if (!host.connections.ContainsKey(connectionId))
            {
                error = (byte)NetworkError.WrongConnection;
                return false;
            }
            Drop(host, connectionId, true);
            error = (byte)NetworkError.Ok;
            return true;
        }

        static void Drop(Host host, int connectionId, bool notifySelf)
        {
            Link link = host.connections[connectionId];
            host.connections.Remove(connectionId);
            if (notifySelf)
                host.events.Enqueue(new Event { type = NetworkEventType.DisconnectEvent, connectionId = connectionId });
            Host peer;
            if (s_Hosts.TryGetValue(link.peerHost, out peer) && peer.connections.Remove(link.peerConnection))
                peer.events.Enqueue(new Event { type = NetworkEventType.DisconnectEvent, connectionId = link.peerConnection });
        }

        /// <summary>The next relay event of the host (its registration at the relay), or Nothing.</summary>
        public static NetworkEventType ReceiveRelayEventFromHost(int hostId, out byte error)
        {
            Host host;
            if (!s_Hosts.TryGetValue(hostId, out host))
            {
                error = (byte)NetworkError.WrongHost;
                return NetworkEventType.Nothing;
            }
            error = (byte)NetworkError.Ok;
            return host.relayEvents.Count > 0 ? host.relayEvents.Dequeue() : NetworkEventType.Nothing;
        }

        /// <summary>The next event of the host; data is copied into buffer (MessageToLong when it does not fit).</summary>
        public static NetworkEventType ReceiveFromHost(int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            connectionId = 0;
            channelId = 0;
            receivedSize = 0;
            Host host;
            if (!s_Hosts.TryGetValue(hostId, out host))
            {
                error = (byte)NetworkError.WrongHost;
                return NetworkEventType.Nothing;
            }
            error = (byte)NetworkError.Ok;
            if (host.events.Count == 0)
                return NetworkEventType.Nothing;
            Event e = host.events.Dequeue();
            connectionId = e.connectionId;
            channelId = e.channelId;
            if (e.type == NetworkEventType.DataEvent)
            {
                receivedSize = e.data.Length;
                if (buffer == null || e.data.Length > bufferSize || e.data.Length > buffer.Length)
                {
                    error = (byte)NetworkError.MessageToLong;
                    return NetworkEventType.DataEvent;
                }
                System.Array.Copy(e.data, buffer, e.data.Length);
            }
            return e.type;
        }
    }
}
