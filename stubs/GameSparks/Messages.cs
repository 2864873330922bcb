// Stand-in for GameSparks.Api.Messages (GameSparks SDK matchmaking messages) with their static listeners.
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
    /// <summary>
    /// Raised on the next frame after enough players asked for the same match short code.
    /// </summary>
    public class MatchFoundMessage
    {
        static MatchFoundMessage()
        {
            GSLoop.Touch();
        }

        public static Action<MatchFoundMessage> Listener;

        private readonly List<_Participant> participants;

        internal MatchFoundMessage(string matchId, string matchShortCode, List<_Participant> participants)
        {
            MatchId = matchId;
            MatchShortCode = matchShortCode;
            this.participants = participants;
        }

        public string MatchId { get; private set; }

        public string MatchShortCode { get; private set; }

        public GSEnumerable<_Participant> Participants
        {
            get { return new GSEnumerable<_Participant>(participants); }
        }

        public string JSONString
        {
            get
            {
                var list = new List<GSData>();
                foreach (_Participant p in participants)
                    list.Add(p.ToGSData());
                return new GSData()
                    .Add("@class", ".MatchFoundMessage")
                    .Add("matchId", MatchId)
                    .Add("matchShortCode", MatchShortCode)
                    .Add("participants", list)
                    .JSON;
            }
        }

        public class _Participant
        {
            internal _Participant(string id, int peerId, string displayName, GSData scriptData)
            {
                Id = id;
                PeerId = peerId;
                DisplayName = displayName;
                ScriptData = scriptData;
            }

            public string Id { get; private set; }

            public int? PeerId { get; private set; }

            public string DisplayName { get; private set; }

            /// <summary>The player's saved backend data (what SAVEDATA_UPDATE stored).</summary>
            public GSData ScriptData { get; private set; }

            internal GSData ToGSData()
            {
                return new GSData().Add("id", Id).Add("peerId", PeerId).Add("displayName", DisplayName)
                    .Add("scriptData", ScriptData);
            }
        }
    }

    /// <summary>
    /// Raised by the backend when a match's players change. The stand-in backend never changes
    /// a match once found, so only a test raises it.
    /// </summary>
    public class MatchUpdatedMessage
    {
        static MatchUpdatedMessage()
        {
            GSLoop.Touch();
        }

        public static Action<MatchUpdatedMessage> Listener;

        public MatchUpdatedMessage(string matchId, List<_Participant> participants, List<string> removedPlayers)
        {
            MatchId = matchId;
            Participants = new GSEnumerable<_Participant>(participants);
            RemovedPlayers = removedPlayers;
            JSONString = new GSData().Add("@class", ".MatchUpdatedMessage").Add("matchId", matchId)
                .Add("removedPlayers", removedPlayers).JSON;
        }

        public string MatchId { get; private set; }

        public string JSONString { get; private set; }

        public List<string> RemovedPlayers { get; private set; }

        public GSEnumerable<_Participant> Participants { get; private set; }

        public class _Participant
        {
            public _Participant(string id, int? peerId, string displayName, GSData scriptData)
            {
                Id = id;
                PeerId = peerId;
                DisplayName = displayName;
                ScriptData = scriptData;
            }

            public string Id { get; private set; }

            public int? PeerId { get; private set; }

            public string DisplayName { get; private set; }

            public GSData ScriptData { get; private set; }
        }
    }

    /// <summary>
    /// Raised by the backend when matchmaking gives up. The stand-in backend keeps a player
    /// waiting until a second one asks, so only a test raises it.
    /// </summary>
    public class MatchNotFoundMessage
    {
        static MatchNotFoundMessage()
        {
            GSLoop.Touch();
        }

        public static Action<MatchNotFoundMessage> Listener;

        public MatchNotFoundMessage(string matchShortCode)
        {
            JSONString = new GSData().Add("@class", ".MatchNotFoundMessage").Add("matchShortCode", matchShortCode).JSON;
        }

        public string JSONString { get; private set; }
    }
}
