/*
 * Two progress kinds; Single is 0 and so the default value, and Step is 1.
 */
namespace WelbeVel.SocialPlatforms
{
    public enum AchievementProgressType { Single, Step }
}
