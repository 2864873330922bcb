/*
 * Two orientations; Landscape is 0 and so the default value.
 */
using UnityEngine;

namespace WelbeVel.MoreGames
{
    public enum ScreenOrientationType { Landscape, Portrait }
}
