// Stand-in for GooglePlayGames.BasicApi (Google Play Games plugin): status codes, player stats and leaderboard types.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes
    {
        SuccessCached = -1,
        Success = 0,
        SignInRequired = 4,
        NetworkError = 7,
        InternalError = 8
    }

    public enum ResponseStatus
    {
        Success = 1,
        SuccessWithStale = 2,
        InternalError = -2,
        NotAuthorized = -3,
        Timeout = -5
    }

    public enum LeaderboardStart
    {
        TopScores = 1,
        PlayerCentered = 2
    }

    public enum LeaderboardCollection
    {
        Public = 1,
        Social = 2
    }

    public enum LeaderboardTimeSpan
    {
        Daily = 1,
        Weekly = 2,
        AllTime = 3
    }

    public class PlayerStats
    {
        public const int UnsetValue = -1;

        public PlayerStats()
        {
            DaysSinceLastPlayed = UnsetValue;
        }

        public int DaysSinceLastPlayed { get; set; }

        public bool HasDaysSinceLastPlayed()
        {
            return DaysSinceLastPlayed != UnsetValue;
        }
    }

    public class LeaderboardScoreData
    {
        internal LeaderboardScoreData(string leaderboardId)
        {
            Id = leaderboardId;
            Scores = new IScore[0];
        }

        public string Id { get; private set; }

        public ResponseStatus Status { get; internal set; }

        public ulong ApproximateCount { get; internal set; }

        public IScore PlayerScore { get; internal set; }

        public IScore[] Scores { get; internal set; }
    }

#if !UNITY_ANDROID
    // src/GooglePlayGames/Definitions.cs declares DataSource only when UNITY_ANDROID is defined.
    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }
#endif
}
