using UnityEngine;
using System.Collections.Generic;

namespace WelbeVel.SocialPlatforms
{
    /// <summary>
    /// This Class is a store wich holds all achievements.
    /// There is only one store per scene or one static store for all scenes.
    /// </summary>
    [CreateAssetMenu(fileName = "AchievementsCollection", menuName = "WelbeVel/SocialPlatforms/AchievementsCollection", order = 1)]
    [System.SerializableAttribute]
    class AchievementsCollection : ScriptableObject
    {
        /// <summary>
        /// Filled in the editor as an asset; each entry is its own Achievement and copies need
        /// Achievement.Copy.
        /// </summary>
        public List<Achievement> Achievements = new List<Achievement>();
    }
}
