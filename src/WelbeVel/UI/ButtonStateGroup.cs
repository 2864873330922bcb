using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    /// <summary>
    /// A button with one child look per State: Active (clickable), InActive (waiting, e.g. on a
    /// timer), Disabled (requirements not met) and DisableAll (nothing left to do). OnClick is
    /// raised only while Active.
    /// </summary>
    public class ButtonStateGroup : MonoBehaviour
    {
        public UIButton Button;
        public GameObject ActiveObject;
        public GameObject InActiveObject;
        public GameObject DisabledObject;
        public GameObject DisableAllObject;
        /// <summary>
        /// The labels SetText writes to, e.g. the price on each look.
        /// </summary>
        public Text[] Texts = new Text[0];
        public UnityEvent OnClick = new UnityEvent();

        [SerializeField]
        protected State _state = State.Active;

        protected virtual void Awake()
        {
            if (Button != null)
            {
                Button.onClick.AddListener(OnButtonClick);
            }
            SetState(_state);
        }

        public void SetState(State state)
        {
            _state = state;
            SetObjectActive(ActiveObject, state == State.Active);
            SetObjectActive(InActiveObject, state == State.InActive);
            SetObjectActive(DisabledObject, state == State.Disabled);
            SetObjectActive(DisableAllObject, state == State.DisableAll);

            if (Button != null)
            {
                Button.Interactable = state == State.Active;
            }
        }

        public void SetText(string text)
        {
            for (int i = 0; i < Texts.Length; i++)
            {
                if (Texts[i] != null)
                {
                    Texts[i].text = text;
                }
            }
        }

        protected void OnButtonClick()
        {
            if (_state == State.Active && OnClick != null)
            {
                OnClick.Invoke();
            }
        }

        protected static void SetObjectActive(GameObject obj, bool active)
        {
            if (obj != null)
            {
                obj.SetActive(active);
            }
        }
    }
}
