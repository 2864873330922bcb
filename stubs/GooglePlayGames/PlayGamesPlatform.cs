// Stand-in for GooglePlayGames.PlayGamesPlatform and PlayGamesLocalUser (Google Play Games plugin): not signed in unless a test signs in; leaderboards and saved games kept in memory.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// The Google Play Games social platform. Activate (or SignInForTest) makes it Social.Active.
    /// Sign-in succeeds only for the account a test put on the device with SignInForTest.
    /// Answers come on the next engine frame. The service's records (leaderboard scores, saved
    /// games, when each player last played) outlive EngineHost.Reset and Restart until
    /// ClearServerForTest; the device's account and sign-in are cleared by EngineHost.OnReset.
    /// </summary>
    public class PlayGamesPlatform : ISocialPlatform
    {
        internal class PlayerRecord
        {
            public string Id;
            public string Name;
            public DateTime? LastPlayed;
            public int DaysSinceLastPlayed = -1;
            public readonly Dictionary<string, SavedGameClient.SavedFile> Saves = new Dictionary<string, SavedGameClient.SavedFile>();
        }

        private static PlayGamesPlatform instance;
        private static readonly Dictionary<string, PlayerRecord> players = new Dictionary<string, PlayerRecord>();
        private static readonly Dictionary<string, Dictionary<string, long>> leaderboards = new Dictionary<string, Dictionary<string, long>>();

        private readonly PlayGamesLocalUser localUserObject;
        private readonly SavedGameClient savedGameClient;
        private string deviceAccount;
        private string deviceImageUrl;

        static PlayGamesPlatform()
        {
            EngineHost.OnReset += () =>
            {
                if (instance != null && Social.Active == instance)
                    Social.Active = null;
                instance = null;
            };
        }

        private PlayGamesPlatform()
        {
            localUserObject = new PlayGamesLocalUser(this);
            savedGameClient = new SavedGameClient(this);
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                    instance = new PlayGamesPlatform();
                return instance;
            }
        }

        /// <summary>Makes this platform Social.Active, as the plugin's setup does.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        /// <summary>
        /// Test-facing: puts a Google account with this name on the device and signs it in (and
        /// activates the platform). A later SignOut keeps the account, so Authenticate signs it in again.
        /// </summary>
        public void SignInForTest(string userName, string imageUrl = null)
        {
            Activate();
            deviceAccount = userName;
            deviceImageUrl = imageUrl;
            SignIn();
        }

        /// <summary>Test-facing: forgets all leaderboard scores, saved games and player records.</summary>
        public static void ClearServerForTest()
        {
            players.Clear();
            leaderboards.Clear();
        }

        internal PlayerRecord SignedIn { get; private set; }

        public ILocalUser localUser
        {
            get { return localUserObject; }
        }

        public ISavedGameClient SavedGame
        {
            get { return savedGameClient; }
        }

        internal static void NextFrame(Action action)
        {
            EngineHooks.NextFrame(action);
        }

        private void SignIn()
        {
            string id = IdFor(deviceAccount);
            PlayerRecord record;
            if (!players.TryGetValue(id, out record))
            {
                record = new PlayerRecord { Id = id, Name = deviceAccount };
                players[id] = record;
            }
            DateTime now = DateTime.UtcNow;
            record.DaysSinceLastPlayed = record.LastPlayed.HasValue ? (int)(now - record.LastPlayed.Value).TotalDays : -1;
            record.LastPlayed = now;
            SignedIn = record;
        }

        internal void Authenticate(Action<bool> callback)
        {
            NextFrame(() =>
            {
                if (SignedIn == null && deviceAccount != null)
                    SignIn();
                if (callback != null)
                    callback(SignedIn != null);
            });
        }

        public void SignOut()
        {
            SignedIn = null;
        }

        /// <summary>The signed-in player's avatar URL; empty when none.</summary>
        public string GetUserImageUrl()
        {
            return SignedIn != null && deviceImageUrl != null ? deviceImageUrl : string.Empty;
        }

        /// <summary>Keeps the player's best score on the board; fails when not signed in.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            PlayerRecord player = SignedIn;
            NextFrame(() =>
            {
                bool ok = player != null && !string.IsNullOrEmpty(board);
                if (ok)
                {
                    Dictionary<string, long> scores;
                    if (!leaderboards.TryGetValue(board, out scores))
                    {
                        scores = new Dictionary<string, long>();
                        leaderboards[board] = scores;
                    }
                    long best;
                    if (!scores.TryGetValue(player.Id, out best) || score > best)
                        scores[player.Id] = score;
                }
                if (callback != null)
                    callback(ok);
            });
        }

        /// <summary>
        /// Ranks by score, highest first (equal scores share a rank). The Social collection holds
        /// only the player, who has no friends here. A player without a score has rank 0.
        /// </summary>
        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            PlayerRecord player = SignedIn;
            NextFrame(() =>
            {
                var data = new LeaderboardScoreData(leaderboardId);
                if (player == null)
                {
                    data.Status = ResponseStatus.NotAuthorized;
                }
                else
                {
                    Dictionary<string, long> board;
                    leaderboards.TryGetValue(leaderboardId ?? string.Empty, out board);
                    var rows = new List<KeyValuePair<string, long>>();
                    if (board != null)
                        foreach (var pair in board)
                            if (collection == LeaderboardCollection.Public || pair.Key == player.Id)
                                rows.Add(pair);
                    rows.Sort((a, b) => b.Value.CompareTo(a.Value));

                    var scores = new List<IScore>();
                    int playerRow = rows.FindIndex(r => r.Key == player.Id);
                    for (int i = 0; i < rows.Count; i++)
                    {
                        int rank = 1 + rows.FindIndex(r => r.Value == rows[i].Value);
                        scores.Add(new PlayGamesScore(leaderboardId, rows[i].Key, rows[i].Value, rank));
                    }

                    int first = start == LeaderboardStart.PlayerCentered && playerRow >= 0
                        ? Math.Max(0, playerRow - rowCount / 2) : 0;
                    data.Scores = scores.GetRange(first, Math.Max(0, Math.Min(rowCount, scores.Count - first))).ToArray();
                    data.PlayerScore = playerRow >= 0 ? scores[playerRow] : new PlayGamesScore(leaderboardId, player.Id, 0, 0);
                    data.ApproximateCount = (ulong)rows.Count;
                    data.Status = ResponseStatus.Success;
                }
                if (callback != null)
                    callback(data);
            });
        }

        public ILeaderboard CreateLeaderboard()
        {
            return new PlayGamesLeaderboard();
        }

        public void ShowAchievementsUI()
        {
            Debug.Log(SignedIn != null ? "Google Play Games: achievements screen opened" : "Google Play Games: not signed in");
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log(SignedIn != null ? "Google Play Games: leaderboards screen opened" : "Google Play Games: not signed in");
        }

        private static string IdFor(string name)
        {
            using (var sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(name ?? string.Empty));
                var id = new StringBuilder("g");
                for (int i = 0; i < 8; i++)
                    id.Append(hash[i] % 10);
                return id.ToString();
            }
        }
    }

    /// <summary>The Google Play Games player behind Social.localUser.</summary>
    public class PlayGamesLocalUser : ILocalUser
    {
        private readonly PlayGamesPlatform platform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        public bool authenticated
        {
            get { return platform.SignedIn != null; }
        }

        public string userName
        {
            get { return platform.SignedIn != null ? platform.SignedIn.Name : string.Empty; }
        }

        public void Authenticate(Action<bool> callback)
        {
            platform.Authenticate(callback);
        }

        /// <summary>
        /// The player's stats; DaysSinceLastPlayed counts from the sign-in before this one (-1,
        /// unset, on a first sign-in). SignInRequired when not signed in.
        /// </summary>
        public void GetStats(Action<CommonStatusCodes, PlayerStats> callback)
        {
            PlayGamesPlatform.PlayerRecord player = platform.SignedIn;
            PlayGamesPlatform.NextFrame(() =>
            {
                var stats = new PlayerStats();
                CommonStatusCodes status = CommonStatusCodes.SignInRequired;
                if (player != null)
                {
                    stats.DaysSinceLastPlayed = player.DaysSinceLastPlayed;
                    status = CommonStatusCodes.Success;
                }
                if (callback != null)
                    callback(status, stats);
            });
        }
    }

    public class PlayGamesScore : IScore
    {
        internal PlayGamesScore(string leaderboardId, string userId, long value, int rank)
        {
            leaderboardID = leaderboardId;
            userID = userId;
            this.value = value;
            this.rank = rank;
        }

        public string leaderboardID { get; private set; }

        public string userID { get; private set; }

        public long value { get; private set; }

        public int rank { get; private set; }
    }

    public class PlayGamesLeaderboard : ILeaderboard
    {
    }
}
