using System;

namespace WelbeVel.SocialPlatforms
{
    /// <summary>
    /// A store entry: the game's id in the store and the publisher's id there.
    /// </summary>
    [Serializable]
    public class SocialLinkID
    {
        public string GameID;
        public string PublisherID;
    }
}
