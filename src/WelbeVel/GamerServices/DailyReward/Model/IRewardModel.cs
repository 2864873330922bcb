/*
 * Contract for a reward with a settable name and an integer amount.
 */
namespace WelbeVel.GamerServices.DailyReward.Model
{
    public interface IRewardModel
    {
        string Name { get; set; }
        int Amount { get; set; }
    }
}
