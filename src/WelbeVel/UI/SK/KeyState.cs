/*
 * Five key states, with Idle at 0 as the default, up to TweenMoving.
 */
namespace WelbeVel.UI.SK
{
    public enum KeyState { Idle, Dragging, Selected, Switching, TweenMoving }
}
