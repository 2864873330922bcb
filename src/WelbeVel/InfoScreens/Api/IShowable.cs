/*
 * Contract for something that can be shown and hidden and that reports its state through
 * IsShowing.
 */
namespace WelbeVel.InfoScreens.Api
{
    public interface IShowable
    {
        bool IsShowing { get; }

        void Show();
        void Hide();
    }
}
