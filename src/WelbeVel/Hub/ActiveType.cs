/*
 * Four action states; None is 0, so a field that is never set reads None.
 */
namespace WelbeVel.Hub
{
    public enum ActiveType { None, Buy, Select, LevelRequired }
}
