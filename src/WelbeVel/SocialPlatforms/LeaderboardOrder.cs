/*
 * Score ordering; HigherIsBetter is 0 and so the default value.
 */
namespace WelbeVel.SocialPlatforms
{
    public enum LeaderboardOrder { HigherIsBetter, LowerIsBetter }
}
