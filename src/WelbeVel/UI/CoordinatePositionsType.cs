using UnityEngine;

namespace WelbeVel.UI
{
    /// <summary>
    /// Coordinate sphere location types
    /// </summary>
    public enum CoordinatePositionsType { AnchorPos3D, LocalPosition, WorldPosition }

    /// <summary>
    /// Coordinate position types
    /// </summary>
    public enum CoordinateType { Local, World }
}
