/*
 * Six kinds of daily reward, from Money at 0 to Mystery at 5.
 */
using UnityEngine;

namespace WelbeVel.GamerServices.DailyReward.Model
{
    public enum RewardType { Money, Gold, Ship1, Gems, Item, Mystery }
}
