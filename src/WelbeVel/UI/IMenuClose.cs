/*
 * Contract with a single parameterless MenuClose method.
 */
namespace WelbeVel.UI
{
    public interface IMenuClose
    {
        void MenuClose();
    }
}
