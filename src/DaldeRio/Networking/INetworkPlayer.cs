using UnityEngine;

namespace DaldeRio.Networking
{
    /// <summary>
    /// A wrapper for network players.
    /// </summary>
    public interface INetworkPlayer
    {
        /// <summary>
        /// Indicates if the instance is representing ourself or not.
        /// </summary>
        bool IsOurself { get; set; }

        /// <summary>
        /// Indicates the participant's peer id.
        /// </summary>
        string PeerId { get; set; }

        /// <summary>
        /// Gets the participant's display name.
        /// </summary>
        string DisplayName { get; set; }

        /// <summary>
        /// Sets the peer id, the ourself flag and the display name in one call. Note the parameter
        /// order differs from the property order above.
        /// </summary>
        void SetNetworkPlayer(string _peerId, bool _isOurself, string _displayName);
    }
}
