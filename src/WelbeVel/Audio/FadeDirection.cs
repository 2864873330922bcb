/*
 * Two fade directions, FadeUp at 0, the default value, and FadeDown at 1.
 */
namespace WelbeVel.Audio
{
    public enum FadeDirection { FadeUp, FadeDown }
}
