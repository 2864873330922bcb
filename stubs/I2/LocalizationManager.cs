// Stand-in for I2 Localization's I2.Loc.LocalizationManager and ScriptLocalization: current language and term lookup in a plain term table.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();

        /// <summary>Raised after the language changes and the Localize components were refreshed.</summary>
        public static event OnLocalizeCallback OnLocalizeEvent;

        const string LanguagePrefsKey = "I2 Language";
        const string DefaultLanguage = "English";

        /// <summary>The term table: term ("Category/Key") → language → translation. Filled by whoever needs terms.</summary>
        public static readonly Dictionary<string, Dictionary<string, string>> Terms = new Dictionary<string, Dictionary<string, string>>();

        static string currentLanguage;
        internal static readonly List<Localize> ActiveLocalizes = new List<Localize>();

        static LocalizationManager()
        {
            EngineHost.OnReset += () =>
            {
                currentLanguage = null;
                ActiveLocalizes.Clear();
            };
        }

        /// <summary>The language in use, kept in PlayerPrefs ("I2 Language") as I2 does; English at first.</summary>
        public static string CurrentLanguage
        {
            get
            {
                if (currentLanguage == null)
                {
                    currentLanguage = PlayerPrefs.GetString(LanguagePrefsKey, DefaultLanguage);
                    if (string.IsNullOrEmpty(currentLanguage))
                    {
                        currentLanguage = DefaultLanguage;
                    }
                }
                return currentLanguage;
            }
            set
            {
                if (string.IsNullOrEmpty(value) || value == CurrentLanguage)
                {
                    return;
                }
                currentLanguage = value;
                PlayerPrefs.SetString(LanguagePrefsKey, value);
                LocalizeAll();
            }
        }

        /// <summary>The term in the current language; the term itself when the table has no translation.</summary>
        public static string GetTranslation(string Term)
        {
            if (string.IsNullOrEmpty(Term))
            {
                return Term;
            }
            Dictionary<string, string> translations;
            string text;
            if (Terms.TryGetValue(Term, out translations) && translations != null
                && translations.TryGetValue(CurrentLanguage, out text) && !string.IsNullOrEmpty(text))
            {
                return text;
            }
            return Term;
        }

        /// <summary>Refreshes every enabled Localize, then raises OnLocalizeEvent.</summary>
        public static void LocalizeAll()
        {
            Localize[] localizes = ActiveLocalizes.ToArray();
            for (int i = 0; i < localizes.Length; i++)
            {
                if (localizes[i] != null)
                {
                    localizes[i].OnLocalize();
                }
            }
            if (OnLocalizeEvent != null)
            {
                OnLocalizeEvent();
            }
        }
    }

    public static class ScriptLocalization
    {
        public static string Get(string Term)
        {
            return LocalizationManager.GetTranslation(Term);
        }
    }
}
