/*
 * Contract with a single parameterless MenuDisable method.
 */
namespace WelbeVel.UI
{
    public interface IMenuDisable
    {
        void MenuDisable();
    }
}
