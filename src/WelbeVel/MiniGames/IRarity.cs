/*
 * Contract that exposes two read-only integers, Rarity and Weight.
 */
namespace WelbeVel.MiniGames
{
    public interface IRarity
    {
        int Rarity { get; }
        int Weight { get; }
    }
}
