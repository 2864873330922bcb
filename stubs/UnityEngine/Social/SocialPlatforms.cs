// Stand-in for Unity's UnityEngine.SocialPlatforms interfaces (only the members src uses) and its Local platform, which stays signed out because no service is here.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        int rank { get; }
        long value { get; }
    }

    public interface ILeaderboard
    {
    }

    /// <summary>A social platform as Social hands it on (Unity's ISocialPlatform, reduced to what Social forwards).</summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        ILeaderboard CreateLeaderboard();
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    /// <summary>Unity's fallback platform when no other is active: a local user that no sign-in reaches, so it stays unauthenticated.</summary>
    public class Local : ISocialPlatform
    {
        sealed class LocalUser : ILocalUser
        {
            public string userName { get { return "Lerpz"; } }
            public bool authenticated { get { return false; } }

            public void Authenticate(Action<bool> callback)
            {
                if (callback != null)
                    callback(false);
            }
        }

        sealed class LocalLeaderboard : ILeaderboard
        {
        }

        readonly ILocalUser m_LocalUser = new LocalUser();

        public ILocalUser localUser { get { return m_LocalUser; } }

        /// <summary>Not signed in, so the score is not posted.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!m_LocalUser.authenticated)
                Debug.LogWarning("ReportScore: local user is not authenticated.");
            if (callback != null)
                callback(false);
        }

        public ILeaderboard CreateLeaderboard()
        {
            return new LocalLeaderboard();
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("ShowAchievementsUI not implemented");
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("ShowLeaderboardUI not implemented");
        }
    }
}
