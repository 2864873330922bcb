/*
 * Keeps a language toggle group in step with the localization system. Awake pairs each toggle
 * button with its SetLanguage component, and OnEnable selects the button whose language is the
 * current one.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.UI;

[RequireComponent(typeof(UIToggleGroup))]
public class OnLanguageChanged : MonoBehaviour {
    protected SetLanguage[] _setLanguages;
    protected UIToggleGroup _toggleGroup;

    protected void Awake()
    {
        _toggleGroup = GetComponent<UIToggleGroup>();
        // Entries stay null where a button slot is null, so this array stays index-aligned with
        // UIButtons.
        _setLanguages = new SetLanguage[_toggleGroup.UIButtons.Length];
        for (int i = 0; i < _toggleGroup.UIButtons.Length; i++)
        {
            if (_toggleGroup.UIButtons[i] != null)
            {
                _setLanguages[i] = _toggleGroup.UIButtons[i].GetComponent<SetLanguage>();
            }
        }
    }

    protected void OnEnable()
    {
        // FindIndex returns -1 when no button matches, and that value is passed straight to
        // SetSelection.
        _toggleGroup.SetSelection(Array.FindIndex(_setLanguages, (a) => a != null &&  a._Language == LocalizationManager.CurrentLanguage));
    }

    public void LanguageChanged()
    {
        EventManager.LanguageChanged();
    }
}
