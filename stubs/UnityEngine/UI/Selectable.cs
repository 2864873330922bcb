// Stand-in for Unity's UnityEngine.UI controls (Selectable, Button, Toggle, Slider, InputField): state and UnityEvents work; a tap is the host's or a test's call to OnPointerClick.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>Interactable, and no CanvasGroup above it forbids interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
                return false;
            Transform t = transform;
            while (t != null)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable)
                        return false;
                    if (g.enabled && g.ignoreParentGroups)
                        return true;
                }
                t = t.parent;
            }
            return true;
        }

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es == null)
                return;
            es.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        void Press()
        {
            if (!IsActive() || !IsInteractable())
                return;
            m_OnClick.Invoke();
        }

        /// <summary>A click on an active, interactable button invokes onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // The pointer button is ignored here; Unity's Button presses only on a left-button
            // click.
            Press();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Setting a new value invokes onValueChanged.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button toggles here; Unity's Toggle reacts only to the left button.
            if (IsActive() && IsInteractable())
                isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        /// <summary>
        /// Range and rounding come only from these serialized fields; this stub has no minValue,
        /// maxValue or wholeNumbers properties, which Unity's Slider exposes.
        /// </summary>
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] float m_Value;

        public SliderEvent onValueChanged = new SliderEvent();

        /// <summary>The value, clamped to minValue..maxValue (rounded when wholeNumbers); a change invokes onValueChanged.</summary>
        public float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value, true); }
        }

        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers)
                v = Mathf.Round(v);
            if (m_Value == v)
                return;
            m_Value = v;
            if (sendCallback)
                onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = string.Empty;

        public int characterLimit;
        public Text textComponent;
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        /// <summary>The text (cut to characterLimit when set); a change invokes onValueChanged and shows in textComponent.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                // Newlines are kept; Unity's InputField, single-line by default, strips them from
                // text set this way.
                string v = value ?? string.Empty;
                if (characterLimit > 0 && v.Length > characterLimit)
                    v = v.Substring(0, characterLimit);
                if (m_Text == v)
                    return;
                m_Text = v;
                if (textComponent != null)
                    textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
