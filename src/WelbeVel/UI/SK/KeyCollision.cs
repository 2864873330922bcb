/*
 * Contract that exposes a settable KeyInteraction named PooledInteraction.
 */
namespace WelbeVel.UI.SK
{
    public interface KeyCollision
    {
        KeyInteraction PooledInteraction { get; set; }
    }
}
