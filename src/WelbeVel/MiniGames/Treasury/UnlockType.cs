/*
 * Unlock methods None, Ad or Gems; this enum is separate from the UnlockType in WelbeVel.Garage.
 */
namespace WelbeVel.MiniGames.Treasury
{
    public enum UnlockType
    {
        None,
        Ad,
        Gems
    }
}
