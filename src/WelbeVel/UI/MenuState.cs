/*
 * Three menu states; Close is 0 and so the default value.
 */
namespace WelbeVel.UI
{
    public enum MenuState
    {
        Close, Disable, Open
    }
}
