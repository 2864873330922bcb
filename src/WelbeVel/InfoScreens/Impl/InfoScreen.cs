/*
 * A single info page that shows and hides by activating or deactivating its own GameObject, and
 * keeps a flag recording whichever it did last.
 */
using UnityEngine;
using WelbeVel.InfoScreens.Api;

namespace WelbeVel.InfoScreens.Impl
{
    public class InfoScreen : MonoBehaviour, IScreen
    {
        protected bool _isShowing = false;

        public bool IsShowing
        {
            get
            {
                return _isShowing;
            }
        }

        public virtual void Hide()
        {
            _isShowing = false;
            gameObject.SetActive(false);
        }

        public virtual void Show()
        {
            _isShowing = true;
            gameObject.SetActive(true);
        }
    }
}
