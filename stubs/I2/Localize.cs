// Stand-in for I2 Localization's I2.Loc.Localize component: writes its term's translation into the Text beside it.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace I2.Loc
{
    /// <summary>
    /// On enable and on every language change, sets this GameObject's Text to the translation of
    /// mTerm (the Text's own text serves as the term when mTerm is empty), then invokes LocalizeEvent.
    /// </summary>
    public class Localize : MonoBehaviour
    {
        public string mTerm = string.Empty;
        public UnityEvent LocalizeEvent = new UnityEvent();

        public void OnLocalize(bool Force = false)
        {
            Text text = GetComponent<Text>();
            if (string.IsNullOrEmpty(mTerm) && text != null)
            {
                mTerm = text.text;
            }
            if (text != null && !string.IsNullOrEmpty(mTerm))
            {
                text.text = LocalizationManager.GetTranslation(mTerm);
            }
            if (LocalizeEvent != null)
            {
                LocalizeEvent.Invoke();
            }
        }

        void OnEnable()
        {
            if (!LocalizationManager.ActiveLocalizes.Contains(this))
            {
                LocalizationManager.ActiveLocalizes.Add(this);
            }
            OnLocalize();
        }

        void OnDisable()
        {
            LocalizationManager.ActiveLocalizes.Remove(this);
        }
    }

    /// <summary>A button's component that switches the game to _Language when clicked.</summary>
    public class SetLanguage : MonoBehaviour
    {
        public string _Language;

        public void ApplyLanguage()
        {
            LocalizationManager.CurrentLanguage = _Language;
        }

        void OnClick()
        {
            ApplyLanguage();
        }
    }

    /// <summary>Inspector hint: the string field holds an I2 term.</summary>
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = false)]
    public class TermsPopup : System.Attribute
    {
        public string Filter;

        public TermsPopup(string filter = "")
        {
            Filter = filter;
        }
    }
}
