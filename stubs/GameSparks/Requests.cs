// Stand-in for GameSparks.Api.Requests (GameSparks SDK requests), answered by the in-process backend on the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    /// <summary>
    /// A request is sent as the player this process is signed in as at the time of Send; its
    /// answer reaches the callback on the next engine frame.
    /// </summary>
    public abstract class GSTypedRequest<TRequest, TResponse>
        where TRequest : GSTypedRequest<TRequest, TResponse>
        where TResponse : GSTypedResponse
    {
        internal readonly Dictionary<string, object> Attributes = new Dictionary<string, object>();

        protected TRequest Set(string key, object value)
        {
            Attributes[key] = value;
            return (TRequest)this;
        }

        public void Send(Action<TResponse> callback)
        {
            bool available = GS.Available;
            string userId = GS.SessionUserId;
            var sent = new Dictionary<string, object>(Attributes);
            // The answer is built here in the process and posted to the next frame. The real SDK
            // sends the request to the GameSparks service and calls back when its reply arrives.
            GSLoop.Post(() =>
            {
                TResponse response = available
                    ? Answer(userId, sent)
                    : Failed(GSBackend.Error("error", "timeout"));
                if (callback != null)
                    callback(response);
            });
        }

        internal abstract TResponse Answer(string userId, Dictionary<string, object> sent);

        internal abstract TResponse Failed(GSData errors);
    }

    public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
    {
        public AuthenticationRequest SetUserName(string userName)
        {
            return Set("userName", userName);
        }

        public AuthenticationRequest SetPassword(string password)
        {
            return Set("password", password);
        }

        internal override AuthenticationResponse Answer(string userId, Dictionary<string, object> sent)
        {
            GSBackend.Account account = GSBackend.FindByName(sent.ContainsKey("userName") ? sent["userName"] as string : null);
            string password = sent.ContainsKey("password") ? sent["password"] as string : null;
            if (account == null || account.Password != password)
                return Failed(GSBackend.Error("DETAILS", "UNRECOGNISED"));

            GS.SessionUserId = account.UserId;
            return new AuthenticationResponse(null, account.UserId, account.DisplayName);
        }

        internal override AuthenticationResponse Failed(GSData errors)
        {
            return new AuthenticationResponse(errors, null, null);
        }
    }

    public class RegistrationRequest : GSTypedRequest<RegistrationRequest, RegistrationResponse>
    {
        public RegistrationRequest SetDisplayName(string displayName)
        {
            return Set("displayName", displayName);
        }

        public RegistrationRequest SetUserName(string userName)
        {
            return Set("userName", userName);
        }

        public RegistrationRequest SetPassword(string password)
        {
            return Set("password", password);
        }

        internal override RegistrationResponse Answer(string userId, Dictionary<string, object> sent)
        {
            string userName = sent.ContainsKey("userName") ? sent["userName"] as string : null;
            string password = sent.ContainsKey("password") ? sent["password"] as string : null;
            string displayName = sent.ContainsKey("displayName") ? sent["displayName"] as string : null;
            if (string.IsNullOrEmpty(userName))
                return Failed(GSBackend.Error("USERNAME", "REQUIRED"));
            if (GSBackend.FindByName(userName) != null)
                return Failed(GSBackend.Error("USERNAME", "TAKEN"));

            GSBackend.Account account = GSBackend.Register(userName, password, displayName ?? userName);
            GS.SessionUserId = account.UserId;
            return new RegistrationResponse(null, account.UserId, account.DisplayName);
        }

        internal override RegistrationResponse Failed(GSData errors)
        {
            return new RegistrationResponse(errors, null, null);
        }
    }

    public class MatchmakingRequest : GSTypedRequest<MatchmakingRequest, MatchmakingResponse>
    {
        public MatchmakingRequest SetSkill(long skill)
        {
            return Set("skill", skill);
        }

        public MatchmakingRequest SetMatchShortCode(string matchShortCode)
        {
            return Set("matchShortCode", matchShortCode);
        }

        internal override MatchmakingResponse Answer(string userId, Dictionary<string, object> sent)
        {
            GSBackend.Account account = GSBackend.FindById(userId);
            if (account == null)
                return Failed(GSBackend.Error("authentication", "NOTAUTHORIZED"));
            string shortCode = sent.ContainsKey("matchShortCode") ? sent["matchShortCode"] as string : null;
            if (string.IsNullOrEmpty(shortCode))
                return Failed(GSBackend.Error("matchShortCode", "REQUIRED"));

            GSBackend.Matchmake(account, shortCode, sent.ContainsKey("skill") ? (long)sent["skill"] : 0L);
            return new MatchmakingResponse(null);
        }

        internal override MatchmakingResponse Failed(GSData errors)
        {
            return new MatchmakingResponse(errors);
        }
    }

    /// <summary>
    /// Runs a backend event. The backend knows the game's save events: SAVEDATA_UPDATE (PATH,
    /// VAL) stores a value for the player, SAVEDATA_QUERY (PATH, or a list of paths) answers
    /// {"data":[{PATH:value, ...}]} (an empty list when nothing is stored) and SAVEDATA_LOAD
    /// answers every stored value that way. A dotted PATH ("Stats.Speed") names a field of a nested
    /// object, as a document store's $set does.
    /// </summary>
    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        private const string PathKey = "PATH";
        private const string ValueKey = "VAL";

        public LogEventRequest SetEventKey(string eventKey)
        {
            return Set("eventKey", eventKey);
        }

        public LogEventRequest SetEventAttribute(string key, string value)
        {
            return Set("attr:" + key, value);
        }

        public LogEventRequest SetEventAttribute(string key, long value)
        {
            return Set("attr:" + key, value);
        }

        public LogEventRequest SetEventAttribute(string key, double value)
        {
            return Set("attr:" + key, value);
        }

        public LogEventRequest SetEventAttribute(string key, List<string> value)
        {
            return Set("attr:" + key, CopyList(value));
        }

        public LogEventRequest SetEventAttribute(string key, List<int> value)
        {
            return Set("attr:" + key, CopyList(value));
        }

        public LogEventRequest SetEventAttribute(string key, List<long> value)
        {
            return Set("attr:" + key, CopyList(value));
        }

        private static List<object> CopyList(IEnumerable values)
        {
            if (values == null)
                return null;
            var copy = new List<object>();
            foreach (object value in values)
                copy.Add(value);
            return copy;
        }

        internal override LogEventResponse Answer(string userId, Dictionary<string, object> sent)
        {
            GSBackend.Account account = GSBackend.FindById(userId);
            if (account == null)
                return Failed(GSBackend.Error("authentication", "NOTAUTHORIZED"));

            object eventKey;
            sent.TryGetValue("eventKey", out eventKey);
            object path;
            sent.TryGetValue("attr:" + PathKey, out path);
            object value;
            bool hasValue = sent.TryGetValue("attr:" + ValueKey, out value);

            // Only these three save events are known, and the stub handles them itself. The real
            // service runs whatever Cloud Code the game has attached to an event key.
            switch (eventKey as string)
            {
                case "SAVEDATA_UPDATE":
                    if (path == null)
                        return Failed(GSBackend.Error(PathKey, "REQUIRED"));
                    if (!hasValue)
                        return Failed(GSBackend.Error(ValueKey, "REQUIRED"));
                    Store(account.Data, path.ToString().Split('.'), 0, value is List<object> ? new List<object>((List<object>)value) : value);
                    return new LogEventResponse(null, null);

                case "SAVEDATA_QUERY":
                    if (path == null)
                        return Failed(GSBackend.Error(PathKey, "REQUIRED"));
                    var found = new List<GSData>();
                    var asked = path as List<object> ?? new List<object> { path };
                    var values = new Dictionary<string, object>();
                    foreach (object one in asked)
                    {
                        object stored;
                        if (Find(account.Data, one.ToString().Split('.'), out stored))
                            values[one.ToString()] = stored;
                    }
                    if (values.Count > 0)
                        found.Add(new GSData(values));
                    return new LogEventResponse(null, new GSData().Add("data", found));

                case "SAVEDATA_LOAD":
                    var all = new List<GSData>();
                    foreach (var pair in account.Data)
                        all.Add(new GSData().Add(pair.Key, pair.Value));
                    return new LogEventResponse(null, new GSData().Add("data", all));

                default:
                    return Failed(GSBackend.Error("eventKey", "INVALID"));
            }
        }

        internal override LogEventResponse Failed(GSData errors)
        {
            return new LogEventResponse(errors, null);
        }

        /// <summary>Sets the field at the path; nested objects on the way are copied, so data handed out before stays as it was.</summary>
        private static void Store(Dictionary<string, object> data, string[] path, int at, object value)
        {
            if (at == path.Length - 1)
            {
                data[path[at]] = value;
                return;
            }
            object existing;
            data.TryGetValue(path[at], out existing);
            var inner = existing as Dictionary<string, object>;
            inner = inner != null ? new Dictionary<string, object>(inner) : new Dictionary<string, object>();
            data[path[at]] = inner;
            Store(inner, path, at + 1, value);
        }

        private static bool Find(Dictionary<string, object> data, string[] path, out object value)
        {
            value = null;
            for (int i = 0; i < path.Length; i++)
            {
                if (data == null || !data.TryGetValue(path[i], out value))
                    return false;
                data = value as Dictionary<string, object>;
            }
            return true;
        }
    }
}
