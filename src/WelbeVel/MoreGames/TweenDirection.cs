using UnityEngine;

namespace WelbeVel.MoreGames
{
    /// <summary>
    /// Spin directions.
    /// </summary>
    public enum TweenDirection { None = 0, Left = 1, Right = 2, Up = 4, Down = 8 }
}
