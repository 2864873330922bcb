// Stand-in for Unity's UnityEngine.Networking.Match matchmaker (NetworkMatch, MatchInfo, MatchInfoSnapshot): matches are kept in memory for the process, and answers come through the callbacks on the next frame.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
        public string address { get; private set; }
        public int port { get; private set; }
        public int domain { get; private set; }
        public NetworkID networkId { get; private set; }
        public NetworkAccessToken accessToken { get; private set; }
        public NodeID nodeId { get; private set; }
        public bool usingRelay { get; private set; }

        internal MatchInfo(string address, int port, int domain, NetworkID networkId, NetworkAccessToken accessToken, NodeID nodeId)
        {
            this.address = address;
            this.port = port;
            this.domain = domain;
            this.networkId = networkId;
            this.accessToken = accessToken;
            this.nodeId = nodeId;
            usingRelay = true;
        }

        public override string ToString()
        {
            return string.Format("{0} @ {1}:{2} [{3},{4}]", networkId, address, port, nodeId, usingRelay);
        }
    }

    public class MatchInfoSnapshot
    {
        public NetworkID networkId { get; private set; }
        public NodeID hostNodeId { get; private set; }
        public string name { get; private set; }
        public int maxSize { get; private set; }
        public int currentSize { get; private set; }
        public bool isPrivate { get; private set; }

        internal MatchInfoSnapshot(NetworkID networkId, NodeID hostNodeId, string name, int maxSize, int currentSize, bool isPrivate)
        {
            this.networkId = networkId;
            this.hostNodeId = hostNodeId;
            this.name = name;
            this.maxSize = maxSize;
            this.currentSize = currentSize;
            this.isPrivate = isPrivate;
        }
    }

    public class NetworkMatch : MonoBehaviour
    {
        static NetworkMatch() { EngineHooks.Ensure(); }

        public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

        // The loopback relay: nothing is dialled, the transport finds hosts by network id.
        const string k_RelayAddress = "127.0.0.1";
        const int k_RelayPort = 9999;

        class Entry
        {
            public NetworkID networkId;
            public string name;
            public int size;
            public bool advertise;
            public string password;
            public int domain;
            public NodeID hostNode;
            public readonly List<NodeID> members = new List<NodeID>();
        }

        static readonly List<Entry> s_Matches = new List<Entry>();
        static ulong s_NextNetworkId = 1;
        static ushort s_NextNode = 1;

        static NetworkAccessToken NewToken()
        {
            NetworkAccessToken token = new NetworkAccessToken();
            byte[] a = System.Guid.NewGuid().ToByteArray();
            byte[] b = System.Guid.NewGuid().ToByteArray();
            for (int i = 0; i < token.array.Length; i++)
                token.array[i] = (i % 32) < 16 ? a[i % 16] : b[i % 16];
            return token;
        }

        static NodeID NewNode()
        {
            if (s_NextNode == 0)
                s_NextNode = 1;
            return (NodeID)s_NextNode++;
        }

        internal static void RemoveMatch(NetworkID networkId)
        {
            s_Matches.RemoveAll(m => m.networkId == networkId);
        }

        internal static void ResetAll()
        {
            s_Matches.Clear();
        }

        /// <summary>
        /// Unity answers when the web request to its matchmaking service completes. Here the result
        /// is already decided when the call returns, and the answer only waits one frame before
        /// reaching the callback.
        /// </summary>
        Coroutine Answer<T>(DataResponseDelegate<T> callback, bool success, string info, T data)
        {
            return StartCoroutine(AnswerNextFrame(callback, success, info, data));
        }

        static IEnumerator AnswerNextFrame<T>(DataResponseDelegate<T> callback, bool success, string info, T data)
        {
            yield return null;
            if (callback != null)
                callback(success, info, data);
        }

        /// <summary>Opens a match with this caller as its host.</summary>
        public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            if (string.IsNullOrEmpty(matchName))
                return Answer<MatchInfo>(callback, false, "Match name is empty", null);
            if (matchSize == 0)
                return Answer<MatchInfo>(callback, false, "Match size must be greater than 0", null);
            Entry e = new Entry();
            e.networkId = (NetworkID)s_NextNetworkId++;
            e.name = matchName;
            e.size = (int)matchSize;
            e.advertise = matchAdvertise;
            e.password = matchPassword ?? string.Empty;
            e.domain = requestDomain;
            e.hostNode = NewNode();
            e.members.Add(e.hostNode);
            s_Matches.Add(e);
            MatchInfo info = new MatchInfo(k_RelayAddress, k_RelayPort, requestDomain, e.networkId, NewToken(), e.hostNode);
            return Answer(callback, true, string.Empty, info);
        }

        /// <summary>The advertised matches of the domain whose name contains the filter, a page at a time.</summary>
        public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            if (startPageNumber < 0)
                return Answer<List<MatchInfoSnapshot>>(callback, false, "Page number must be 0 or greater", null);
            if (resultPageSize < 1)
                return Answer<List<MatchInfoSnapshot>>(callback, false, "Page size must be 1 or greater", null);
            List<MatchInfoSnapshot> found = new List<MatchInfoSnapshot>();
            foreach (Entry e in s_Matches)
            {
                if (!e.advertise || e.domain != requestDomain)
                    continue;
                if (!string.IsNullOrEmpty(matchNameFilter) && e.name.IndexOf(matchNameFilter, System.StringComparison.OrdinalIgnoreCase) < 0)
                    continue;
                bool isPrivate = e.password.Length > 0;
                if (isPrivate && filterOutPrivateMatchesFromResults)
                    continue;
                found.Add(new MatchInfoSnapshot(e.networkId, e.hostNode, e.name, e.size, e.members.Count, isPrivate));
            }
            int start = startPageNumber * resultPageSize;
            List<MatchInfoSnapshot> page = start < found.Count
                ? found.GetRange(start, Mathf.Min(resultPageSize, found.Count - start))
                : new List<MatchInfoSnapshot>();
            return Answer(callback, true, string.Empty, page);
        }

        /// <summary>Joins the match when it exists, the password fits and it has room.</summary>
        public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            Entry e = s_Matches.Find(m => m.networkId == netId && m.domain == requestDomain);
            if (e == null)
                return Answer<MatchInfo>(callback, false, "Match not found", null);
            if (e.password != (matchPassword ?? string.Empty))
                return Answer<MatchInfo>(callback, false, "Wrong password", null);
            if (e.members.Count >= e.size)
                return Answer<MatchInfo>(callback, false, "Match is full", null);
            NodeID node = NewNode();
            e.members.Add(node);
            MatchInfo info = new MatchInfo(k_RelayAddress, k_RelayPort, requestDomain, e.networkId, NewToken(), node);
            return Answer(callback, true, string.Empty, info);
        }
    }
}
