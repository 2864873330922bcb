/*
 * Shows or hides one info screen as part of the info-screen system. It drives that screen through
 * a two-state machine built in Awake. After being enabled it waits two frames, registers itself
 * with InfoScreenManager and then takes on the manager's showing flag. It can also serve as an
 * IState, so entering it shows the screen and exiting it hides it.
 */
using System.Collections;
using UnityEngine;
using WelbeVel.Analytics;
using WelbeVel.InfoScreens.Api;
using WelbeVel.States.Api;
using WelbeVel.States.Impl.Unity;

namespace WelbeVel.InfoScreens.Impl
{
    public class InfoOverlay : StateMachineBase, IShowable, IState
    {
        /// <summary>
        /// Passed to SwitchState; Awake adds the hide state first and the show state second,
        /// matching 0 and 1.
        /// </summary>
        public const int HideValue = 0;
        public const int ShowValue = 1;

        public InfoScreen Screen;
        public string AnalyticsScreenID;
        protected bool _isShowing = false;
        protected IScreen _screen;

        public bool IsShowing
        {
            get
            {
                return _isShowing;
            }
        }

        protected virtual void Awake()
        {
            // An unassigned Screen aborts Awake with an exception, so no states are added.
            if (Screen == null)
            {
                throw new System.NullReferenceException("Screen");
            }

            _screen = Screen.GetComponent<IScreen>();

            HideState hide = new HideState(_screen);
            ShowState show = new ShowState(_screen);

            AddState(hide);
            AddState(show);
        }

        protected virtual void OnEnable()
        {
            // Starts the coroutine by name, so renaming DelayCall breaks this call without a
            // compile error.
            StartCoroutine("DelayCall");
        }

        protected virtual void OnDisable()
        {
            // Hides on disable only when showing, so an already hidden overlay does not switch
            // state again.
            if (_isShowing)
            {
                Hide();
            }
        }

        IEnumerator DelayCall()
        {
            // Waits for the end of two frames before syncing with InfoScreenManager.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            DelayedCall();
        }

        protected virtual void DelayedCall()
        {
            // Registers this overlay as the manager's current state, then matches the manager: it
            // shows only if the manager shows and this does not, and hides only in the reverse
            // case.
            InfoScreenManager.Instance.SetCurrentState(this);

            if (InfoScreenManager.Instance.IsShowing && !_isShowing)
            {
                Show();
            }

            else if (!InfoScreenManager.Instance.IsShowing && _isShowing)
            {
                Hide();
            }
        }

        public virtual void Hide()
        {
            _isShowing = false;
            SwitchState(HideValue);
        }

        public virtual void Show()
        {
            _isShowing = true;
            SwitchState(ShowValue);

            // A screen is recorded in analytics on every Show while an ID is set, including
            // repeated Shows.
            if (string.IsNullOrEmpty(AnalyticsScreenID) == false)
                AnalyticsManager.CreateScreen(AnalyticsScreenID);
        }

        /// <summary>
        /// Enter and Exit map the IState calls to Show and Hide; Execute does nothing.
        /// </summary>
        public virtual void Enter()
        {
            Show();
        }

        public virtual void Execute()
        {
        }

        public virtual void Exit()
        {
            Hide();
        }
    }
}
