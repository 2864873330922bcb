/*
 * Holds the two callbacks and wires the buttons each time Initialize runs; both button handlers go
 * through Close, which clears the callbacks and asks whichever manager owns MenuId to close it.
 * Message and Titel must be set before Initialize, since it copies them into the texts only then.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Tutorial;

namespace WelbeVel.UI
{
    /// <summary>
    /// An OK or yes/no popup. The menu manager fills in the texts and calls Initialize before
    /// opening it; the confirm and cancel buttons run their action and close the popup's menu.
    /// </summary>
    public class MessageMenu : MonoBehaviour
    {
        public MessageType MessageType;
        public Text MessageText;
        public Text TitleText;
        public UIButton ConfirmButton;
        public UIButton CancelButton;

        /// <summary>
        /// These are filled in at runtime and are not saved with the scene or prefab.
        /// </summary>
        [NonSerialized]
        public string MenuId;
        [NonSerialized]
        public string Message;
        [NonSerialized]
        public string Titel;

        protected Action _onConfirm;
        protected Action _onCancel;

        public void Initialize(Action p_onConfirm, Action p_onCancel)
        {
            _onConfirm = p_onConfirm;
            _onCancel = p_onCancel;

            if (MessageText != null)
            {
                MessageText.text = Message;
            }
            if (TitleText != null)
            {
                TitleText.text = Titel;
                // An empty or null Titel hides the title object, so an OK popup can show the
                // message alone.
                TitleText.gameObject.SetActive(!string.IsNullOrEmpty(Titel));
            }
            if (ConfirmButton != null)
            {
                // Removing before adding keeps exactly one listener when the same popup is set up
                // again; without it each reuse would run the handler one more time per click.
                ConfirmButton.onClick.RemoveListener(OnConfirm);
                ConfirmButton.onClick.AddListener(OnConfirm);
            }
            if (CancelButton != null)
            {
                CancelButton.onClick.RemoveListener(OnCancel);
                CancelButton.onClick.AddListener(OnCancel);
            }
        }

        public void OnConfirm()
        {
            // The action is read before Close because Close clears both fields; running it
            // afterwards means a new Initialize from inside the action is not wiped.
            Action action = _onConfirm;
            Close();
            if (action != null)
            {
                action();
            }
        }

        public void OnCancel()
        {
            Action action = _onCancel;
            Close();
            if (action != null)
            {
                action();
            }
        }

        /// <summary>
        /// Closes the popup's menu through the manager that holds it.
        /// </summary>
        protected void Close()
        {
            _onConfirm = null;
            _onCancel = null;

            // MenuManager is asked first; TutorialMenuManager only when MenuManager has no menu
            // with this id, and with neither the popup just hides itself.
            if (MenuManager.Instance != null && MenuManager.Instance.GetMenuInfo(MenuId) != null)
            {
                MenuManager.Instance.CloseMenu(MenuId);
            }
            else if (TutorialMenuManager.Instance != null && TutorialMenuManager.Instance.GetTutorialInfo(MenuId) != null)
            {
                TutorialMenuManager.Instance.CloseMenu(MenuId);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
