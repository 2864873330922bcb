/*
 * Unlock requirements for garage items; None is 0 and so the default value.
 */
namespace WelbeVel.Garage
{
    public enum UnlockType
    {
        None,
        Unlocked,
        IAPOnly,
        LevelRequired,
        TreasureRequired
    }
}
