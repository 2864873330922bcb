using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.UI
{
    /// <summary>
    /// A tutorial hint overlay. All overlays can be hidden for a while (HideAllTutorials, e.g.
    /// while the guided tutorial runs) or skipped for good (SkipAllTutorials, saved in the
    /// profile, which a wipe clears).
    /// </summary>
    public class TutorialUI : MonoBehaviour
    {
        private const string SkipKey = "SkipAllTutorials";

        /// <summary>
        /// The overlay shown by this component.
        /// </summary>
        public GameObject Panel;

        private static readonly List<TutorialUI> tutorials = new List<TutorialUI>();
        private static bool hideAllTutorials;

        public static bool HideAllTutorials
        {
            get { return hideAllTutorials; }
            set
            {
                hideAllTutorials = value;
                UpdateAll();
            }
        }

        private static bool TutorialsSkipped
        {
            get { return SecurePlayerPrefs.GetInt(SkipKey, 0) == 1; }
        }

        /// <summary>
        /// Turns every tutorial overlay off for good.
        /// </summary>
        public static void SkipAllTutorials()
        {
            SecurePlayerPrefs.SetInt(SkipKey, 1);
            SecurePlayerPrefs.Save();
            UpdateAll();
        }

        private static void UpdateAll()
        {
            for (int i = tutorials.Count - 1; i >= 0; i--)
            {
                if (tutorials[i] == null)
                {
                    tutorials.RemoveAt(i);
                }
                else
                {
                    tutorials[i].UpdateVisibility();
                }
            }
        }

        protected virtual void OnEnable()
        {
            if (!tutorials.Contains(this))
            {
                tutorials.Add(this);
            }
            UpdateVisibility();
        }

        protected virtual void OnDisable()
        {
            tutorials.Remove(this);
        }

        private void UpdateVisibility()
        {
            if (Panel != null)
            {
                Panel.SetActive(!hideAllTutorials && !TutorialsSkipped);
            }
        }
    }
}
