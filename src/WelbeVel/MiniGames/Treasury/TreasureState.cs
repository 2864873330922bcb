/*
 * Five treasure states, from None at 0 through Unlocking at 4.
 */
namespace WelbeVel.MiniGames.Treasury
{
    public enum TreasureState
    {
        None,
        CanOpen,
        CanUnlock,
        UnlockInProgress,
        Unlocking
    }
}
