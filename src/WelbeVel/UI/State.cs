/*
 * Six UI states, with None at 0 as the default value.
 */
namespace WelbeVel.UI
{
    public enum State { None, Active, InActive, Selected, DisableAll, Disabled }
}
