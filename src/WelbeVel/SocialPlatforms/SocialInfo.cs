using System;
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.SocialPlatforms
{
    /// <summary>
    /// The game's social links and store ids, kept as the asset Resources/WelbeVel/Social.
    /// Platform ids (leaderboards, achievements) are listed per platform under a global id.
    /// </summary>
    public class SocialInfo : ScriptableObject
    {
        [Serializable]
        public class PlatformLinks
        {
            public RuntimePlatform Platform;
            public SocialLinkID RateMe;
            public SocialLinkID MoreGames;
        }

        [Serializable]
        public class PlatformID
        {
            public string GlobalID;
            public RuntimePlatform Platform;
            public string ID;
        }

        public string WebsiteURL;
        public string FacebookURL;
        public string FacebookAppURL;
        public string TwitterURL;
        public string InstagramURL;

        public List<PlatformLinks> Links = new List<PlatformLinks>();
        public List<PlatformID> IDs = new List<PlatformID>();

        /// <summary>
        /// The game's store entry on the platform, or null when there is none.
        /// </summary>
        public SocialLinkID GetRateMe(RuntimePlatform platform)
        {
            PlatformLinks links = GetLinks(platform);
            return links != null ? links.RateMe : null;
        }

        /// <summary>
        /// The publisher's store entry on the platform, or null when there is none.
        /// </summary>
        public SocialLinkID GetMoreGames(RuntimePlatform platform)
        {
            PlatformLinks links = GetLinks(platform);
            return links != null ? links.MoreGames : null;
        }

        /// <summary>
        /// The platform's id for a global id; empty when the platform has none.
        /// </summary>
        public string GetID(string globalId, RuntimePlatform platform)
        {
            foreach (PlatformID id in IDs)
            {
                if (id != null && id.Platform == platform && id.GlobalID == globalId)
                {
                    return id.ID;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The global id of a platform id; empty when it is not listed.
        /// </summary>
        public string GetGlobalID(string id, RuntimePlatform platform)
        {
            foreach (PlatformID entry in IDs)
            {
                if (entry != null && entry.Platform == platform && entry.ID == id)
                {
                    return entry.GlobalID;
                }
            }
            return string.Empty;
        }

        private PlatformLinks GetLinks(RuntimePlatform platform)
        {
            if (Links == null)
            {
                return null;
            }
            foreach (PlatformLinks links in Links)
            {
                if (links != null && links.Platform == platform)
                {
                    return links;
                }
            }
            return null;
        }
    }
}
