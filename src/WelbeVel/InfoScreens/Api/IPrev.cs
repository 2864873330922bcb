/*
 * Contract for types that expose one parameterless Prev method, placed in this namespace beside
 * INext.
 */
namespace WelbeVel.InfoScreens.Api
{
    public interface IPrev
    {
        void Prev();
    }
}
