using UnityEngine;

namespace DaldeRio.Networking
{
    /// <summary>
    /// Types of syncronize modes to use when doing syncing/updates over the network.
    /// </summary>
    public enum SyncType
    {
        /// <summary>
        /// Nothing is being syncronized.
        /// </summary>
        None,
        /// <summary>
        /// Sync local position (This transform in JSON).
        /// </summary>
        LocalPosition,
        /// <summary>
        /// Sync local euler angles (This transform in JSON).
        /// </summary>
        LocalEuler,
        /// <summary>
        /// Sync local position and rotation (This transform in JSON).
        /// </summary>
        PositionAndEuler,
        /// <summary>
        /// Sync the rigidbody data is in 2D.
        /// </summary>
        Rigidbody2D,
        /// <summary>
        /// Sync the rigidbody data in 3D.
        /// </summary>
        Rigidbody3D,
    }
}
