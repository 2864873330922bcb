using WelbeVel.InfoScreens.Api;
using WelbeVel.States.Api;

namespace WelbeVel.InfoScreens.Impl
{
    /// <summary>
    /// State that shows its screen when entered.
    /// </summary>
    public class ShowState : IState
    {
        protected IScreen _screen;

        public ShowState(IScreen screen)
        {
            _screen = screen;
        }

        public void SetScreen(IScreen screen)
        {
            _screen = screen;
        }

        public void Enter()
        {
            if (_screen != null)
            {
                _screen.Show();
            }
        }

        /// <summary>
        /// A shown screen needs nothing each frame.
        /// </summary>
        public void Execute()
        {
        }

        /// <summary>
        /// Leaving the state leaves the screen as it is; the hide state hides it.
        /// </summary>
        public void Exit()
        {
        }
    }
}
