/*
 * Three comparisons, with GreaterOrEqual at 0 as the default, then Equal and SmallerOrEqual.
 */
namespace WelbeVel.SocialPlatforms
{
    public enum RuleCondition { GreaterOrEqual, Equal, SmallerOrEqual }
}
