/*
 * Holds one networked participant's identity: a peer id, a global user id, an optional display
 * name and a flag marking the local player. Equality and hashing use the peer id alone, so two
 * instances with the same peer id match as set members or dictionary keys even if their other
 * fields differ.
 */
using UnityEngine;

namespace DaldeRio.Networking
{
    public class NetworkPlayer : INetworkPlayer
    {
        private string peerId;
        private bool isOurself;

        public NetworkPlayer()
        {

        }

        public NetworkPlayer(string globalUserId, string peerId, bool isOurself, string displayName = null)
        {
            GlobalUserId = globalUserId;

            SetNetworkPlayer(peerId, isOurself, displayName);
        }

        public bool IsOurself
        {
            get { return isOurself; }
            set { isOurself = value; }
        }

        public string PeerId
        {
            get { return peerId; }
            set { peerId = value; }
        }

        public string GlobalUserId
        {
            get;
            set;
        }

        public string DisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// Overwrites the peer id, the local flag and the display name together; leaving out the
        /// display name sets it to null rather than keeping the old one.
        /// </summary>
        public void SetNetworkPlayer(string _peerId, bool _isOurself, string _displayName = null)
        {
            peerId = _peerId;
            isOurself = _isOurself;
            DisplayName = _displayName;
        }

        #region Default Implementations

        protected bool Equals(NetworkPlayer other)
        {
            return other.PeerId == PeerId;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check means a NetworkPlayer and a subclass instance with the same
            // peer id are not equal.
            if (obj.GetType() != GetType()) return false;
            return Equals((NetworkPlayer)obj);
        }

        public override int GetHashCode()
        {
            return PeerId.GetHashCode();
        }

        public string Print()
        {
            return "GlobalUserId: " + GlobalUserId + " PeerId: " + PeerId + ", DisplayName: " + DisplayName + ", isSelf = " + IsOurself;
        }


        #endregion
    }
}
