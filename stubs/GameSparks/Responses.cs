// Stand-in for GameSparks.Api.Responses (GameSparks SDK responses): errors, script data and the user id.
using GameSparks.Core;
using Newtonsoft.Json;

namespace GameSparks.Api.Responses
{
    public abstract class GSTypedResponse
    {
        internal GSTypedResponse(GSData errors, GSData scriptData)
        {
            Errors = errors;
            ScriptData = scriptData;
        }

        public bool HasErrors
        {
            get { return Errors != null; }
        }

        /// <summary>Null when the request succeeded.</summary>
        public GSData Errors { get; private set; }

        /// <summary>What the event's cloud code handed back, or null.</summary>
        public GSData ScriptData { get; private set; }
    }

    public class AuthenticationResponse : GSTypedResponse
    {
        internal AuthenticationResponse(GSData errors, string userId, string displayName) : base(errors, null)
        {
            UserId = userId;
            DisplayName = displayName;
        }

        public string UserId { get; private set; }

        public string DisplayName { get; private set; }
    }

    public class RegistrationResponse : GSTypedResponse
    {
        internal RegistrationResponse(GSData errors, string userId, string displayName) : base(errors, null)
        {
            UserId = userId;
            DisplayName = displayName;
        }

        public string UserId { get; private set; }

        public string DisplayName { get; private set; }
    }

    public class LogEventResponse : GSTypedResponse
    {
        internal LogEventResponse(GSData errors, GSData scriptData) : base(errors, scriptData)
        {
        }
    }

    public class MatchmakingResponse : GSTypedResponse
    {
        internal MatchmakingResponse(GSData errors) : base(errors, null)
        {
        }
    }
}
