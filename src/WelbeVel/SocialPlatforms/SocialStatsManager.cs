using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.SocialPlatforms
{
    /// <summary>
    /// Progress of the achievements of the AchievementsCollection asset
    /// (Resources/WelbeVel/AchievementsCollection unless one is set on the component). An
    /// achievement counts the events of its Collection, or the progress reported under its Name,
    /// until it validates. Progress is kept in the profile (SecurePlayerPrefs).
    /// </summary>
    public class SocialStatsManager : Singleton<SocialStatsManager>
    {
        private const string AssetPath = "WelbeVel/AchievementsCollection";
        private const string CurrentKeyPrefix = "Achievement_";
        private const string CompletedKeyPrefix = "AchievementDone_";

        [SerializeField]
        private AchievementsCollection achievementsCollection;

        private List<Achievement> achievements;

        protected override void Ini()
        {
            LoadAchievements();
            SecurePlayerPrefs.OnDataLoaded += OnDataLoaded;
        }

        public override void OnDestroy()
        {
            SecurePlayerPrefs.OnDataLoaded -= OnDataLoaded;
            base.OnDestroy();
        }

        /// <summary>
        /// The profile was reloaded: the saved progress is read again on next use.
        /// </summary>
        private void OnDataLoaded()
        {
            achievements = null;
        }

        /// <summary>
        /// Counts amount events towards every achievement of the collection id.
        /// </summary>
        public void IncrementCollection(string id, int amount = 1)
        {
            foreach (Achievement achievement in Achievements)
            {
                if (achievement.Collection == id)
                {
                    Add(achievement, amount);
                }
            }
        }

        /// <summary>
        /// Adds amount to the achievement named id.
        /// </summary>
        public void IncrementProgress(string id, int amount)
        {
            foreach (Achievement achievement in Achievements)
            {
                if (achievement.Name == id)
                {
                    Add(achievement, amount);
                }
            }
        }

        private List<Achievement> Achievements
        {
            get
            {
                if (achievements == null)
                {
                    LoadAchievements();
                }
                return achievements;
            }
        }

        private void Add(Achievement achievement, int amount)
        {
            if (achievement.Completed)
            {
                return;
            }

            achievement.Current += amount;
            if (achievement.Validate())
            {
                Debug.Log("Achievement completed: " + achievement.Name);
            }

            SecurePlayerPrefs.SetInt(CurrentKeyPrefix + achievement.Name, achievement.Current);
            SecurePlayerPrefs.SetInt(CompletedKeyPrefix + achievement.Name, achievement.Completed ? 1 : 0);
        }

        /// <summary>
        /// Works on copies, so the asset itself is never changed, and restores the saved progress.
        /// </summary>
        private void LoadAchievements()
        {
            achievements = new List<Achievement>();
            if (achievementsCollection == null)
            {
                achievementsCollection = Resources.Load<AchievementsCollection>(AssetPath);
            }
            if (achievementsCollection == null || achievementsCollection.Achievements == null)
            {
                return;
            }

            foreach (Achievement original in achievementsCollection.Achievements)
            {
                if (original == null)
                {
                    continue;
                }

                Achievement achievement = Achievement.Copy(original);
                achievement.Current = SecurePlayerPrefs.GetInt(CurrentKeyPrefix + achievement.Name, achievement.Current);
                achievement.Completed = SecurePlayerPrefs.GetInt(CompletedKeyPrefix + achievement.Name, achievement.Completed ? 1 : 0) == 1;
                achievements.Add(achievement);
            }
        }
    }
}
