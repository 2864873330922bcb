// Stand-in for Firebase.RemoteConfig (Firebase Remote Config SDK, static API): the service holds only the values a test puts there, so other keys answer their default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.RemoteConfig
{
    /// <summary>
    /// A fetch succeeds on the next engine frame with what the service holds (nothing unless a test
    /// put values there), so after ActivateFetched GetValue answers those, else the defaults the code set. As with the real SDK, a
    /// ContinueWith on the fetch task then runs on a thread-pool thread.
    /// </summary>
    public static class FirebaseRemoteConfig
    {
        private static readonly object gate = new object();
        private static readonly Dictionary<string, object> defaults = new Dictionary<string, object>();
        private static readonly Dictionary<string, object> fetched = new Dictionary<string, object>();
        private static readonly Dictionary<string, object> active = new Dictionary<string, object>();
        private static readonly Dictionary<string, object> server = new Dictionary<string, object>();
        private static readonly List<TaskCompletionSource<bool>> fetching = new List<TaskCompletionSource<bool>>();
        private static ConfigInfo info = new ConfigInfo(LastFetchStatus.Pending);

        static FirebaseRemoteConfig()
        {
            EngineHost.BeforeFrame += CompleteFetches;
            EngineHost.OnReset += () =>
            {
                lock (gate)
                {
                    fetching.Clear();
                    defaults.Clear();
                    fetched.Clear();
                    active.Clear();
                    info = new ConfigInfo(LastFetchStatus.Pending);
                }
            };
        }

        public static ConfigInfo Info
        {
            get { lock (gate) return info; }
        }

        public static void SetDefaults(IDictionary<string, object> defaultValues)
        {
            lock (gate)
            {
                defaults.Clear();
                if (defaultValues != null)
                    foreach (var pair in defaultValues)
                        defaults[pair.Key] = pair.Value;
            }
        }

        public static Task FetchAsync()
        {
            var fetch = new TaskCompletionSource<bool>();
            lock (gate)
            {
                info = new ConfigInfo(LastFetchStatus.Pending);
                fetching.Add(fetch);
            }
            return fetch.Task;
        }

        private static void CompleteFetches()
        {
            TaskCompletionSource<bool>[] done;
            lock (gate)
            {
                if (fetching.Count == 0)
                    return;
                done = fetching.ToArray();
                fetching.Clear();
                fetched.Clear();
                foreach (var pair in server)
                    fetched[pair.Key] = pair.Value;
                info = new ConfigInfo(LastFetchStatus.Success);
            }
            foreach (TaskCompletionSource<bool> fetch in done)
                fetch.SetResult(true);
        }

        /// <summary>Test-facing: the service holds value under key (kept across EngineHost.Restart); fetches bring it.</summary>
        public static void SetServerValueForTest(string key, object value)
        {
            lock (gate) server[key] = value;
        }

        /// <summary>Test-facing: the service holds no values again.</summary>
        public static void ClearServerForTest()
        {
            lock (gate) server.Clear();
        }

        /// <summary>
        /// ActivateFetched always returns true in this stub, even when nothing was fetched or the
        /// fetched values are already active. The SDK returns false in those cases, so callers that
        /// branch on the result always take the activated path here.
        /// </summary>
        public static bool ActivateFetched()
        {
            lock (gate)
            {
                active.Clear();
                foreach (var pair in fetched)
                    active[pair.Key] = pair.Value;
                return true;
            }
        }

        public static ConfigValue GetValue(string key)
        {
            lock (gate)
            {
                object value;
                if (key != null && active.TryGetValue(key, out value))
                    return new ConfigValue(value);
                if (key != null && defaults.TryGetValue(key, out value))
                    return new ConfigValue(value);
                return new ConfigValue(null);
            }
        }
    }

    public class ConfigInfo
    {
        internal ConfigInfo(LastFetchStatus status)
        {
            LastFetchStatus = status;
            LastFetchFailureReason = FetchFailureReason.Error;
            ThrottledEndTime = DateTime.MinValue;
        }

        public LastFetchStatus LastFetchStatus { get; private set; }

        public FetchFailureReason LastFetchFailureReason { get; private set; }

        public DateTime ThrottledEndTime { get; private set; }
    }

    public struct ConfigValue
    {
        private readonly object value;

        internal ConfigValue(object value)
        {
            this.value = value;
        }

        /// <summary>The value as a whole number; 0 when unset or not a number.</summary>
        public long LongValue
        {
            get
            {
                if (value == null)
                    return 0L;
                if (value is bool)
                    return (bool)value ? 1L : 0L;
                long parsed;
                if (value is string)
                    return long.TryParse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed) ? parsed : 0L;
                try
                {
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    return 0L;
                }
            }
        }
    }

    public enum LastFetchStatus
    {
        Success,
        Failure,
        Pending
    }

    public enum FetchFailureReason
    {
        Error,
        Throttled
    }
}
