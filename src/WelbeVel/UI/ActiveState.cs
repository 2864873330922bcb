/*
 * Three states; None, at 0, is kept separate from Disable and Enable.
 */
namespace WelbeVel.UI
{
    public enum ActiveState { None, Disable, Enable }
}
