/*
 * Singleton front for platform achievements: it holds a Steam achievement handler and two
 * AchievementsOwner copies, one for the current run and one for global progress. Init must run
 * before anything else takes effect, because every forwarding method falls back to a no-op or a
 * default value when the handler is null. InitRunAchievements and InitGlobalAchievements build
 * working copies of the inspector templates on their first call and then initialize them. The Run
 * and Global Serialize/Deserialize pairs pass save data to those copies, and console commands
 * unlock, reset or raise achievements by devId.
 */
using System.Collections.Generic;
using Framework;
using Framework.Save;
using Framework.Steam;
using Framework.Steam.Achievements;
using Kingdom.Run.Objective;
using TPLib;
using TPLib.Debugging.Console;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Achievements
{
    public sealed class AchievementManager : Framework.Manager<AchievementManager>
    {
        /// <summary>
        /// When false, Init and both owner setups return early, so no handler or owners exist and
        /// every query returns its default.
        /// </summary>
        [SerializeField] 
        bool enableAchievements = true;

        /// <summary>
        /// These are inspector templates; the public properties below hold the runtime copies made
        /// from them.
        /// </summary>
        [FormerlySerializedAs("achievementsOwner")] [SerializeField]
        private AchievementsOwner runAchievementsOwner;
        [SerializeField]
        private AchievementsOwner globalAchievementsOwner;
        public AchievementsOwner RunAchievementsOwner { get; private set; }
        public AchievementsOwner GlobalAchievementsOwner { get; private set; }
        
        /// <summary>
        /// Stays null unless Init ran with achievements enabled and Steam enabled.
        /// </summary>
        private AAchievementHandler achievementHandler;

        private bool isInitialized;
        private HashSet<string> remainingObjectivesToUnlock;

        public void RefreshAchievements()
        {
            achievementHandler?.RefreshAchievements();
        }

        public void SetAchievementProgression(IAchievementStat achievementStat, int value, bool refreshAchievements = true)
        {
            achievementHandler?.SetAchievementProgression(achievementStat, value, refreshAchievements);
        }
        
        public void IncreaseAchievementProgression(IAchievementStat achievementStat, int value, bool refreshAchievements = true)
        {
            achievementHandler?.IncreaseAchievementProgression(achievementStat, value, refreshAchievements);
        }
        
        /// <summary>
        /// Returns Vector2.zero when there is no handler.
        /// </summary>
        public Vector2 GetAchievementRange(IAchievement achievement)
        {
            return achievementHandler?.GetAchievementProgressRange(achievement) ?? Vector2.zero;
        }
        
        public int GetAchievementProgression(IAchievementStat achievementStat)
        {
            return achievementHandler?.GetAchievementProgression(achievementStat) ?? 0;
        }
        
        /// <summary>
        /// Called by Achievement.CheckObjectiveCompleted once that achievement's conditions are
        /// met.
        /// </summary>
        public void UnlockAchievement(Achievement achievement, bool refreshIfAchieved = true)
        {
            achievementHandler?.UnlockAchievement(achievement, refreshIfAchieved);
        }
        
        /// <summary>
        /// Returns false without a handler, which makes Achievement.Init go on to set up its
        /// conditions.
        /// </summary>
        public bool IsAchievementAlreadyUnlocked(Achievement achievement)
        {
            return achievementHandler?.IsAchievementUnlocked(achievement) ?? false;
        }

        /// <summary>
        /// The flag is set before Init runs, so if Init returns early because achievements or Steam
        /// are disabled, later calls do not retry.
        /// </summary>
        public void InitIfNeeded()
        {
            if (isInitialized) return;
            
            isInitialized = true;
            Init();
        }
        
        /// <summary>
        /// Calling Init directly skips the isInitialized flag and replaces any existing handler
        /// with a new one.
        /// </summary>
        public void Init()
        {
            if (!enableAchievements) return;
            
            if (!TPSingleton<SteamManager>.Instance.IsSteamEnabled) return;
            
            achievementHandler = new SteamAchievementHandler();
        }
        
        public void InitRunAchievements(AchievementsOwner.AchievementsOwnerSerialized achievementsOwnerSerialized = null)
        {
            if (!enableAchievements) return;
            
            if (!TPSingleton<SteamManager>.Instance.IsSteamEnabled) return;
            
            // The copy is made only once: CreateInstance gives a fresh AchievementsOwner and Copy
            // takes the template's data, so Init runs on the copy rather than the inspector asset.
            // Later calls only re-run Init with the new save data.
            if (RunAchievementsOwner == null)
            {
                RunAchievementsOwner = ScriptableObject.CreateInstance<AchievementsOwner>();
                RunAchievementsOwner.Copy(runAchievementsOwner);
            }
            
            RunAchievementsOwner.Init(achievementsOwnerSerialized);
        }
        
        public void InitGlobalAchievements(AchievementsOwner.AchievementsOwnerSerialized achievementsOwnerSerialized = null)
        {
            if (!enableAchievements) return;
            if (!TPSingleton<SteamManager>.Instance.IsSteamEnabled) return;

            if (GlobalAchievementsOwner == null)
            {
                GlobalAchievementsOwner = ScriptableObject.CreateInstance<AchievementsOwner>();
                GlobalAchievementsOwner.Copy(globalAchievementsOwner);
            }
            
            // Deserialize runs after Init, so the saved completion flags and condition states are
            // applied over the freshly initialized owner. With null data, GlobalDeserialize does
            // nothing.
            GlobalAchievementsOwner.Init(achievementsOwnerSerialized);
            GlobalDeserialize(achievementsOwnerSerialized);
        }
        
        #region Debug

        [DevConsoleCommand("AchievementUnlock")]
        public static void UnlockAchievementDebug([StringConverter(typeof(Achievement.StringToAchievementIdConverter))] string achievementId)
        {
            // Searches the run owner first, then the global one, and uses the first devId match.
            // The unlock goes by SteamId straight to the handler, so the Achievement object's own
            // IsCompleted is left untouched.
            var achievement = TPSingleton<AchievementManager>.Instance.RunAchievementsOwner?.GetAchievementByDevId(achievementId) ??
                              TPSingleton<AchievementManager>.Instance.GlobalAchievementsOwner?.GetAchievementByDevId(achievementId);
            if (achievement != null)
            {
                TPSingleton<AchievementManager>.Instance.achievementHandler?.UnlockAchievement(achievement.SteamId, true);
            }
        }
        
        [DevConsoleCommand("AchievementUnlockAll")]
        public static void UnlockAllAchievementDebug()
        {
            // Each owner is skipped if it doesn't exist, and nothing is unlocked when there is no
            // handler.
            if (TPSingleton<AchievementManager>.Instance?.RunAchievementsOwner != null)
            {
                foreach (var achievement in TPSingleton<AchievementManager>.Instance.RunAchievementsOwner.Achievements)
                {
                    TPSingleton<AchievementManager>.Instance.achievementHandler?.UnlockAchievement(achievement.SteamId, true);
                }
            }
            if (TPSingleton<AchievementManager>.Instance?.GlobalAchievementsOwner != null)
            {
                foreach (var achievement in TPSingleton<AchievementManager>.Instance.GlobalAchievementsOwner.Achievements)
                {
                    TPSingleton<AchievementManager>.Instance.achievementHandler?.UnlockAchievement(achievement.SteamId, true);
                }
            }
        }
        
        [DevConsoleCommand("AchievementReset")]
        public static void ResetAchievementDebug()
        {
            TPSingleton<AchievementManager>.Instance.achievementHandler?.ClearAchievements();
            TPSingleton<AchievementManager>.Instance.Log("Achievements cleared !", TPLib.Log.CLogLevel.DEBUG, true, false);
        }

        [DevConsoleCommand("AchievementStatIncrease")]
        public static void DBG_AchievementStatIncrease([StringConverter(typeof(AchievementStat.StringToAchievementStatIdConverter))] string achievementStatId, 
            [StringConverter(typeof(Achievement.StringToAchievementIdConverter))] string achievementId, int value)
        {
            // Both the achievement and the stat must resolve, each searched in the run owner then
            // the global owner; otherwise the command returns silently.
            var achievement = TPSingleton<AchievementManager>.Instance.RunAchievementsOwner?.GetAchievementByDevId(achievementId) ??
                              TPSingleton<AchievementManager>.Instance.GlobalAchievementsOwner?.GetAchievementByDevId(achievementId);
            var achievementStat = TPSingleton<AchievementManager>.Instance.RunAchievementsOwner?.GetAchievementStatByDevId(achievementStatId) ??
                              TPSingleton<AchievementManager>.Instance.GlobalAchievementsOwner?.GetAchievementStatByDevId(achievementStatId);
            if (achievement == null || achievementStat == null) return;
            TPSingleton<AchievementManager>.Instance.achievementHandler?.IncreaseAchievementProgression(achievementStat.SteamId, achievement.SteamId, value, true, true);
        }
        
        #endregion
        
        public void RunDeserialize(ISerializedData serializedData)
        {
            // A payload of another type becomes null before it reaches the owner.
            var values = serializedData as AchievementsOwner.AchievementsOwnerSerialized;
            RunAchievementsOwner?.Deserialize(values);
        }

        public ISerializedData RunSerialize()
        {
            // Returns null when the run owner hasn't been created yet.
            var serializedData = RunAchievementsOwner?.Serialize() as AchievementsOwner.AchievementsOwnerSerialized;
            return serializedData;
        }
        
        public void GlobalDeserialize(ISerializedData serializedData)
        {
            var values = serializedData as AchievementsOwner.AchievementsOwnerSerialized;
            GlobalAchievementsOwner?.Deserialize(values);
        }

        public ISerializedData GlobalSerialize()
        {
            var serializedData = GlobalAchievementsOwner?.Serialize() as AchievementsOwner.AchievementsOwnerSerialized;
            return serializedData;
        }
    }
}
