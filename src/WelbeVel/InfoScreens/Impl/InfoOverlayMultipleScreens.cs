/*
 * Shows an overlay with a series of pages that can be paged through with Next and Prev. Awake
 * builds four states: overlay hide, overlay show, and one page hide and one page show that all
 * pages share. SwitchScreen retargets the two page states to the screen at _index, hiding the old
 * page before showing the new one. Show always restarts at the first page. The component registers
 * with InfoScreenManager half a second after being enabled.
 */
using System;
using UnityEngine;
using WelbeVel.InfoScreens.Api;
using WelbeVel.States.Api;
using WelbeVel.States.Impl.Unity;

namespace WelbeVel.InfoScreens.Impl
{
    public class InfoOverlayMultipleScreens : StateMachineBase, INext, IPrev, IShowable, IState
    {
        /// <summary>
        /// Indices passed to SwitchState; Awake adds overlay hide, overlay show, page hide and page
        /// show in that order.
        /// </summary>
        public const int HideOverlay = 0;
        public const int ShowOverlay = 1;
        public const int HideScreen = 2;
        public const int ShowScreen = 3;

        public InfoScreen OverlayScreen;
        public InfoScreen[] Screens;

        protected int _index = 0;
        protected bool _isShowing = false;
        protected IScreen[] _screens;
        protected IScreen _currentScreen;
        protected IScreen _overlayScreen;

        /// <summary>
        /// All pages share this one hide state and one show state; SwitchScreen points them at each
        /// page with SetScreen, so no state is added per page.
        /// </summary>
        protected HideState _hideState;
        protected ShowState _showState;

        public bool IsShowing
        {
            get
            {
                return _isShowing;
            }
        }

        protected virtual void Awake()
        {
            if (OverlayScreen == null)
            {
                throw new System.NullReferenceException("OverlayScreen");
            }

            _overlayScreen = OverlayScreen.GetComponent<IScreen>();

            if (Screens == null)
            {
                throw new System.NullReferenceException("Screens");
            }

            else if (Screens.Length == 0)
            {
                throw new System.IndexOutOfRangeException("Screens");
            }

            _screens = new IScreen[Screens.Length];

            for (int i = 0; i < Screens.Length; i++)
            {
                var s = Screens[i];

                // A null entry, or one with no IScreen component, leaves a null slot in _screens,
                // so indices stay aligned with Screens.
                if (s != null)
                {
                    var screen = s.GetComponent<IScreen>();

                    if (screen != null)
                    {
                        _screens[i] = screen;
                    }
                }
            }

            HideState overlayHide = new HideState(_overlayScreen);
            ShowState overlayShow = new ShowState(_overlayScreen);

            // The page states start on screen 0, since _index is still 0 here.
            _hideState = new HideState(_screens[_index]);
            _showState = new ShowState(_screens[_index]);

            AddState(overlayHide);
            AddState(overlayShow);

            AddState(_hideState);
            AddState(_showState);
        }

        protected virtual void OnEnable()
        {
            // Registers with InfoScreenManager half a second after enabling; unlike InfoOverlay,
            // it does not sync visibility with the manager.
            Invoke("DelayedCall", .5f);
        }

        protected void DelayedCall()
        {
            InfoScreenManager.Instance.SetCurrentState(this);
        }

        protected void KeepInBounds()
        {
            // Keeps _index within the pages: with three screens, Next at index 2 gives 3, which is
            // clamped back to 2, and Prev at 0 is clamped back to 0.
            _index = Mathf.Clamp(_index, 0, Screens.Length - 1);
        }

        protected void SwitchScreen()
        {
            // Hides before retargeting, so the hide acts on the page being left; the new page is
            // then shown.
            SwitchState(HideScreen);

            _currentScreen = _screens[_index];
            _hideState.SetScreen(_currentScreen);
            _showState.SetScreen(_currentScreen);

            SwitchState(ShowScreen);
        }

        public virtual void Hide()
        {
            _isShowing = false;
            // The current page is hidden before the overlay.
            SwitchState(_hideState);
            SwitchState(HideOverlay);
        }

        public virtual void Show()
        {
            _isShowing = true;
            // Every Show restarts at the first page.
            _index = 0;
            SwitchScreen();
            SwitchState(ShowOverlay);
            SwitchState(_showState);
        }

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

        public virtual void Next()
        {
            _index++;
            KeepInBounds();
            // SwitchScreen runs even when clamping left the index unchanged, so the same page is
            // hidden and shown again.
            SwitchScreen();
        }

        public virtual void Prev()
        {
            _index--;
            KeepInBounds();
            SwitchScreen();
        }
    }
}
