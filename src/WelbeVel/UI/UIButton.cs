using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    /// <summary>
    /// The game's button: raises onClick, onDown and onUp from pointer input while interactable,
    /// and keeps a selected state that toggle buttons flip on each click.
    /// </summary>
    [AddComponentMenu("WelbeVel/UI/UIButton")]
    public class UIButton : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        [Serializable]
        public class InteractableEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        protected bool _interactable = true;
        [SerializeField]
        protected bool _selected;
        [SerializeField]
        protected bool _toggle;
        [SerializeField]
        protected Text _text;

        public UnityEvent onClick = new UnityEvent();
        public UnityEvent onDown = new UnityEvent();
        public UnityEvent onUp = new UnityEvent();
        public InteractableEvent onInteractable = new InteractableEvent();

        /// <summary>
        /// A button that is not interactable ignores pointer input. Every set is reported to
        /// onInteractable, so listeners such as ButtonAlpha can colour it.
        /// </summary>
        public bool Interactable
        {
            get { return _interactable; }
            set
            {
                _interactable = value;
                if (onInteractable != null)
                {
                    onInteractable.Invoke(value);
                }
            }
        }

        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; }
        }

        /// <summary>
        /// In toggle mode each click flips Selected before onClick is raised.
        /// </summary>
        public bool Toggle
        {
            get { return _toggle; }
            set { _toggle = value; }
        }

        /// <summary>
        /// The label: the Text set in the Inspector, else the first Text among the children.
        /// </summary>
        public Text Text
        {
            get
            {
                if (_text == null)
                {
                    _text = GetComponentInChildren<Text>();
                }
                return _text;
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!_interactable || !enabled)
                return;

            if (_toggle)
            {
                _selected = !_selected;
            }

            if (onClick != null)
            {
                onClick.Invoke();
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (!_interactable || !enabled)
                return;

            if (onDown != null)
            {
                onDown.Invoke();
            }
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (!_interactable || !enabled)
                return;

            if (onUp != null)
            {
                onUp.Invoke();
            }
        }
    }
}
