using UnityEngine;

namespace MissionMap
{
    /// <summary>
    /// Target for the camera ( T )
    /// </summary>
    public enum CameraTarget { Player, Free }
}
