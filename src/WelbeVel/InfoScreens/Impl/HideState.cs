using WelbeVel.InfoScreens.Api;
using WelbeVel.States.Api;

namespace WelbeVel.InfoScreens.Impl
{
    /// <summary>
    /// State that hides its screen when entered.
    /// </summary>
    public class HideState : IState
    {
        protected IScreen _screen;

        public HideState(IScreen screen)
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
                _screen.Hide();
            }
        }

        /// <summary>
        /// A hidden screen needs nothing each frame.
        /// </summary>
        public void Execute()
        {
        }

        /// <summary>
        /// Leaving the state leaves the screen as it is; the show state shows it.
        /// </summary>
        public void Exit()
        {
        }
    }
}
