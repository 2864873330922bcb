// Stand-in for Unity's UnityEngine.Social facade: forwards to the settable Social.Active platform (the Google Play Games stand-in sets itself there; otherwise the signed-out Local platform).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform s_Active;

        /// <summary>The platform in use; Unity's Local platform until another is set.</summary>
        public static ISocialPlatform Active
        {
            get
            {
                if (s_Active == null)
                    s_Active = new Local();
                return s_Active;
            }
            set { s_Active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static ILeaderboard CreateLeaderboard()
        {
            return Active.CreateLeaderboard();
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}
