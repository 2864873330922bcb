using System.Text;
using Firebase.Analytics;

namespace WelbeVel.Analytics
{
    /// <summary>
    /// Sends the game's analytics events and screens to Firebase Analytics. Events sent while the
    /// tutorial runs carry a "tutorial" parameter set to "true".
    /// </summary>
    public static class AnalyticsManager
    {
        /// <summary>
        /// Firebase event and parameter names are at most 40 letters, digits and underscores.
        /// </summary>
        private const int MaxNameLength = 40;

        /// <summary>
        /// Firebase keeps at most 100 characters of a parameter value.
        /// </summary>
        private const int MaxValueLength = 100;

        /// <summary>
        /// True while the tutorial runs (set by TutorialManager).
        /// </summary>
        public static bool IsTutorial { get; set; }

        /// <summary>
        /// An event of a category, for example ("VideoRewards", "Watch Free Gold in Hub").
        /// </summary>
        public static void CreateEvent(string category, string action)
        {
            Log(EventName(category), new Parameter("action", Value(action)));
        }

        /// <summary>
        /// One of the standard events, under Firebase's own name for it where it has one. None is
        /// not sent.
        /// </summary>
        public static void CreateEvent(AnalyticsEventType eventType)
        {
            switch (eventType)
            {
                case AnalyticsEventType.None:
                    return;
                case AnalyticsEventType.LevelUp:
                    Log("level_up");
                    break;
                case AnalyticsEventType.EarnCurrency:
                    Log("earn_virtual_currency");
                    break;
                case AnalyticsEventType.SpendCurrency:
                    Log("spend_virtual_currency");
                    break;
                case AnalyticsEventType.TutorialBegin:
                    Log("tutorial_begin");
                    break;
                case AnalyticsEventType.TutorialComplete:
                    Log("tutorial_complete");
                    break;
                default:
                    Log(EventName(eventType.ToString()));
                    break;
            }
        }

        /// <summary>
        /// The player opened a screen.
        /// </summary>
        public static void CreateScreen(string screenName)
        {
            Log("screen_view", new Parameter("screen_name", Value(screenName)));
        }

        private static void Log(string eventName, params Parameter[] parameters)
        {
            if (IsTutorial)
            {
                Parameter[] withTutorial = new Parameter[parameters.Length + 1];
                parameters.CopyTo(withTutorial, 0);
                withTutorial[parameters.Length] = new Parameter("tutorial", "true");
                parameters = withTutorial;
            }

            FirebaseAnalytics.LogEvent(eventName, parameters);
        }

        /// <summary>
        /// "VideoRewards" becomes "video_rewards"; other characters become underscores.
        /// </summary>
        private static string EventName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return "event";
            }

            StringBuilder result = new StringBuilder(name.Length + 4);
            for (int i = 0; i < name.Length && result.Length < MaxNameLength; i++)
            {
                char c = name[i];
                if (char.IsLetterOrDigit(c) && c < 128)
                {
                    if (char.IsUpper(c) && i > 0 && char.IsLower(name[i - 1]) && result.Length + 1 < MaxNameLength)
                    {
                        result.Append('_');
                    }
                    result.Append(char.ToLowerInvariant(c));
                }
                else if (result.Length > 0 && result[result.Length - 1] != '_')
                {
                    result.Append('_');
                }
            }

            if (result.Length == 0 || !char.IsLetter(result[0]))
            {
                result.Insert(0, "e_");
            }
            if (result.Length > MaxNameLength)
            {
                result.Length = MaxNameLength;
            }
            return result.ToString().TrimEnd('_');
        }

        private static string Value(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return value.Length > MaxValueLength ? value.Substring(0, MaxValueLength) : value;
        }
    }
}
