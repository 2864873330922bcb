/*
 * Contract with a single parameterless MenuOpen method.
 */
namespace WelbeVel.UI
{
    public interface IMenuOpen
    {
        void MenuOpen();
    }
}
