/*
 * Contract for types that expose one parameterless Next method.
 */
namespace WelbeVel.InfoScreens.Api
{
    public interface INext
    {
        void Next();
    }
}
