// Replacement for the studio's Framework library (Framework.Steam.Achievements.SteamAchievementHandler): plain stand-in of Steam achievements, kept in memory.
using System.Collections.Generic;
using TPLib.Log;
using UnityEngine;

namespace Framework.Steam.Achievements
{
    /// <summary>
    /// The Steam achievement handler without Steam: unlocked achievements and stat values are kept
    /// in memory for the session, by SteamId. An achievement's progress range is the one Steam's
    /// settings give it, (0, 0) when they give none.
    /// </summary>
    public class SteamAchievementHandler : AAchievementHandler
    {
        readonly HashSet<string> unlockedAchievements = new HashSet<string>();
        readonly Dictionary<string, int> stats = new Dictionary<string, int>();

        public override void RefreshAchievements()
        {
            Log($"Stored {unlockedAchievements.Count} unlocked achievements and {stats.Count} stats.");
        }

        public override void UnlockAchievement(IAchievement achievement, bool refreshAchievements = true)
        {
            UnlockAchievement(achievement.SteamId, refreshAchievements);
        }

        public override void UnlockAchievement(string achievementPlatformId, bool refreshAchievements = true)
        {
            if (unlockedAchievements.Add(achievementPlatformId))
                Log($"Achievement {achievementPlatformId} unlocked.");
            if (refreshAchievements)
                RefreshAchievements();
        }

        public override bool IsAchievementUnlocked(IAchievement achievement)
        {
            return achievement != null && unlockedAchievements.Contains(achievement.SteamId);
        }

        public override void SetAchievementProgression(IAchievementStat achievementStat, int value, bool refreshAchievements = true)
        {
            stats[achievementStat.SteamId] = value;
            if (refreshAchievements)
                RefreshAchievements();
        }

        public override void IncreaseAchievementProgression(IAchievementStat achievementStat, int value, bool refreshAchievements = true)
        {
            IncreaseStat(achievementStat.SteamId, value);
            if (refreshAchievements)
                RefreshAchievements();
        }

        public override void IncreaseAchievementProgression(string statPlatformId, string achievementPlatformId, int value, bool refreshAchievements = true, bool indicateProgress = true)
        {
            int newValue = IncreaseStat(statPlatformId, value);
            if (indicateProgress)
                Log($"Achievement {achievementPlatformId} progress: stat {statPlatformId} at {newValue}.");
            if (refreshAchievements)
                RefreshAchievements();
        }

        public override int GetAchievementProgression(IAchievementStat achievementStat)
        {
            return achievementStat != null && stats.TryGetValue(achievementStat.SteamId, out int value) ? value : 0;
        }

        public override Vector2 GetAchievementProgressRange(IAchievement achievement)
        {
            return achievement != null && Steamworks.SteamUserStats.GetAchievementProgressLimits(achievement.SteamId, out int minProgress, out int maxProgress)
                ? new Vector2(minProgress, maxProgress) : Vector2.zero;
        }

        public override void ClearAchievements()
        {
            unlockedAchievements.Clear();
            stats.Clear();
            RefreshAchievements();
        }

        int IncreaseStat(string statPlatformId, int value)
        {
            stats.TryGetValue(statPlatformId, out int current);
            stats[statPlatformId] = current + value;
            return current + value;
        }

        static void Log(string message)
            => CLoggerManager.Log(message, LogType.Log, CLogLevel.Verbose, context: nameof(SteamAchievementHandler));
    }
}
