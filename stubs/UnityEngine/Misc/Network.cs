// Stand-in for Unity's legacy UnityEngine.Network (Disconnect and this process's player guid); the player type is named NetworkPeer so it cannot clash with the game's NetworkPlayer.
namespace UnityEngine
{
    public struct NetworkPeer
    {
        readonly string m_Guid;

        internal NetworkPeer(string guid)
        {
            m_Guid = guid;
        }

        public string guid { get { return m_Guid ?? string.Empty; } }
    }

    public static class Network
    {
        static string s_Guid;

        /// <summary>This process's peer; its guid is made once per run.</summary>
        public static NetworkPeer player
        {
            get
            {
                if (s_Guid == null)
                    s_Guid = System.Guid.NewGuid().ToString("N");
                return new NetworkPeer(s_Guid);
            }
        }

        /// <summary>Closes the legacy connections; none is ever opened here (UNet's NetworkTransport is separate), so none remains.</summary>
        public static void Disconnect(int timeout)
        {
        }
    }
}
