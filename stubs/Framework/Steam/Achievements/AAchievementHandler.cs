// Replacement for the studio's Framework library (Framework.Steam.Achievements.AAchievementHandler): the base of the platform achievement handlers.
using UnityEngine;

namespace Framework.Steam.Achievements
{
    /// <summary>
    /// Unlocks achievements and keeps achievement stats on one platform. Achievements and stats
    /// are known there by their platform id (for Steam, their SteamId). With refreshAchievements
    /// the change is stored on the platform straight away.
    /// </summary>
    public abstract class AAchievementHandler
    {
        /// <summary>Stores the pending stats and achievements on the platform.</summary>
        public abstract void RefreshAchievements();

        public abstract void UnlockAchievement(IAchievement achievement, bool refreshAchievements = true);

        public abstract void UnlockAchievement(string achievementPlatformId, bool refreshAchievements = true);

        public abstract bool IsAchievementUnlocked(IAchievement achievement);

        public abstract void SetAchievementProgression(IAchievementStat achievementStat, int value, bool refreshAchievements = true);

        public abstract void IncreaseAchievementProgression(IAchievementStat achievementStat, int value, bool refreshAchievements = true);

        /// <summary>
        /// Adds value to the stat, and shows the progress of the achievement that the stat counts
        /// when indicateProgress is set.
        /// </summary>
        public abstract void IncreaseAchievementProgression(string statPlatformId, string achievementPlatformId, int value, bool refreshAchievements = true, bool indicateProgress = true);

        public abstract int GetAchievementProgression(IAchievementStat achievementStat);

        /// <summary>The (min, max) progress the platform defines for the achievement.</summary>
        public abstract Vector2 GetAchievementProgressRange(IAchievement achievement);

        /// <summary>Locks every achievement again and resets every stat.</summary>
        public abstract void ClearAchievements();
    }
}
