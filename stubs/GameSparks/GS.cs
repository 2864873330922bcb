// Stand-in for GameSparks.Core.GS (the GameSparks connection) plus the in-process backend that answers its requests.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using GameSparks.Api.Messages;
using UnityEngine;

namespace GameSparks.Core
{
    /// <summary>
    /// The connection to the backend. It becomes available when a GameSparksUnity component
    /// starts; the player is whoever last authenticated or registered in this process.
    /// </summary>
    public static class GS
    {
        static GS()
        {
            GSLoop.Touch();
        }

        public static event Action<bool> GameSparksAvailable;

        public static bool Available { get; private set; }

        internal static string SessionUserId;

        internal static void SetAvailable(bool available)
        {
            if (Available == available)
                return;
            Available = available;
            if (!available)
                SessionUserId = null;
            if (GameSparksAvailable != null)
                GameSparksAvailable(available);
        }

        internal static void ResetConnection()
        {
            Available = false;
            SessionUserId = null;
            GameSparksAvailable = null;
        }
    }

    /// <summary>
    /// Test-facing switches of the GameSparks stand-in.
    /// </summary>
    public static class GameSparksStandIn
    {
        /// <summary>
        /// Forgets the backend's accounts and saved data. They otherwise outlive EngineHost.Reset
        /// and Restart, as a server does.
        /// </summary>
        public static void ClearServer()
        {
            GSBackend.Clear();
        }
    }

    /// <summary>
    /// Delivers answers and messages on the next engine frame, as the SDK does from its Update;
    /// on EngineHost.OnReset drops everything of the running session.
    /// </summary>
    internal static class GSLoop
    {
        static GSLoop()
        {
            EngineHost.OnReset += Reset;
        }

        internal static void Touch()
        {
        }

        internal static void Post(Action action)
        {
            EngineHooks.NextFrame(action);
        }

        private static void Reset()
        {
            GS.ResetConnection();
            GSBackend.ResetSessions();
            GameSparksRTUnity.ResetSessions();
            GameSparksUnity.ResetRunning();
            MatchFoundMessage.Listener = null;
            MatchUpdatedMessage.Listener = null;
            MatchNotFoundMessage.Listener = null;
        }
    }

    /// <summary>
    /// The backend: accounts, each player's saved key/value data (the SAVEDATA_* events) and
    /// matchmaking by short code (two waiting players make a match).
    /// </summary>
    internal static class GSBackend
    {
        internal class Account
        {
            public string UserName;
            public string Password;
            public string DisplayName;
            public string UserId;
            public readonly Dictionary<string, object> Data = new Dictionary<string, object>();
        }

        private class Waiting
        {
            public string UserId;
            public long Skill;
        }

        internal const int PlayersPerMatch = 2;

        private static readonly Dictionary<string, Account> byName = new Dictionary<string, Account>();
        private static readonly Dictionary<string, Account> byId = new Dictionary<string, Account>();
        private static readonly Dictionary<string, List<Waiting>> waiting = new Dictionary<string, List<Waiting>>();

        internal static void Clear()
        {
            byName.Clear();
            byId.Clear();
            waiting.Clear();
        }

        internal static void ResetSessions()
        {
            waiting.Clear();
        }

        internal static string UserIdFor(string userName)
        {
            using (var sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(userName));
                var sb = new StringBuilder();
                for (int i = 0; i < 12; i++)
                    sb.Append(hash[i].ToString("x2"));
                return sb.ToString();
            }
        }

        internal static Account FindByName(string userName)
        {
            Account account;
            return userName != null && byName.TryGetValue(userName, out account) ? account : null;
        }

        internal static Account FindById(string userId)
        {
            Account account;
            return userId != null && byId.TryGetValue(userId, out account) ? account : null;
        }

        internal static Account Register(string userName, string password, string displayName)
        {
            var account = new Account
            {
                UserName = userName,
                Password = password,
                DisplayName = displayName,
                UserId = UserIdFor(userName)
            };
            byName[userName] = account;
            byId[account.UserId] = account;
            return account;
        }

        internal static GSData Error(string key, string value)
        {
            return new GSData().Add(key, value);
        }

        /// <summary>
        /// Queues the player for the short code; when enough players wait, they are matched and
        /// every listener gets a MatchFoundMessage on the next frame.
        /// </summary>
        internal static void Matchmake(Account account, string shortCode, long skill)
        {
            List<Waiting> queue;
            if (!waiting.TryGetValue(shortCode, out queue))
            {
                queue = new List<Waiting>();
                waiting[shortCode] = queue;
            }

            if (queue.Exists(w => w.UserId == account.UserId))
                return;
            queue.Add(new Waiting { UserId = account.UserId, Skill = skill });

            if (queue.Count < PlayersPerMatch)
                return;

            List<Waiting> players = queue.GetRange(0, PlayersPerMatch);
            queue.RemoveRange(0, PlayersPerMatch);

            var participants = new List<MatchFoundMessage._Participant>();
            for (int i = 0; i < players.Count; i++)
            {
                Account player = FindById(players[i].UserId);
                participants.Add(new MatchFoundMessage._Participant(player.UserId, i + 1, player.DisplayName,
                    new GSData(player.Data)));
            }

            var message = new MatchFoundMessage(Guid.NewGuid().ToString("N"), shortCode, participants);
            GameSparksRTUnity.OpenSession(message);
            GSLoop.Post(() =>
            {
                if (MatchFoundMessage.Listener != null)
                    MatchFoundMessage.Listener(message);
            });
        }
    }
}
