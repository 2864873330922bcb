/*
 * Window actions with None declared last at 4, so the type's default value is Diasable.
 */
namespace WelbeVel.UI
{
    public enum CurrentWindowType { Diasable, DiasableAll, Close, CloseAll, None }
}
