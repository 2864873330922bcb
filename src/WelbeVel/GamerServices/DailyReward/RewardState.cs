/*
 * Three reward states; Locked is 0 and so the default value.
 */
namespace WelbeVel.GamerServices.DailyReward
{
    public enum RewardState { Locked, Unlocked, Current }
}
