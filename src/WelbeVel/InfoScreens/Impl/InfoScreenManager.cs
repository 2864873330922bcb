using WelbeVel.States.Api;

namespace WelbeVel.InfoScreens.Impl
{
    /// <summary>
    /// Owns the global help switch and the help overlay of the open menu. Overlays register
    /// themselves when they are enabled; switching help on or off enters or exits the current
    /// overlay.
    /// </summary>
    public class InfoScreenManager : Singleton<InfoScreenManager>
    {
        protected bool _isShowing;
        protected IState _currentState;

        public bool IsShowing
        {
            get { return _isShowing; }
        }

        /// <summary>
        /// Makes an overlay the current one. While help is on, the previous overlay is left and
        /// the new one entered.
        /// </summary>
        public void SetCurrentState(IState state)
        {
            if (state == _currentState)
                return;

            if (_isShowing && _currentState != null)
            {
                _currentState.Exit();
            }
            _currentState = state;
            if (_isShowing && _currentState != null)
            {
                _currentState.Enter();
            }
        }

        /// <summary>
        /// The help button: switches help on or off for the current overlay.
        /// </summary>
        public void Toggle()
        {
            SetShowing(!_isShowing);
        }

        public void SetShowing(bool showing)
        {
            if (showing == _isShowing)
                return;

            _isShowing = showing;
            if (_currentState != null)
            {
                if (showing)
                {
                    _currentState.Enter();
                }
                else
                {
                    _currentState.Exit();
                }
            }
        }
    }
}
