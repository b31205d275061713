/*
 * Defines an achievement asset that watches a set of objective conditions, reports itself to the
 * AchievementManager singleton once they are met, and saves or restores its completion state. The
 * owning AchievementsOwner sets Owner and then calls Init, which skips condition setup when the
 * platform already reports the achievement unlocked. CheckObjectiveCompleted is the path from met
 * conditions to unlock. Serialize and Deserialize round-trip the completed flag plus the
 * conditions' own state, keyed by devId.
 */
using System.Linq;
using Kingdom.Run.Objective;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Debugging.Console;
using Framework;
using Framework.Save;
using Framework.Steam.Achievements;
using Kingdom.Run;
using UnityEngine;

namespace Kingdom.Run.Achievements
{
    [CreateAssetMenu(fileName = "Achievement 01", menuName = "Kingdom/Achievements/New Achievement")]
    public class Achievement : SerializedScriptableObject, IAchievement, IObjectiveConditionContainer, ISerializable
    {
        /// <summary>
        /// Save payload for one achievement; Id carries devId so Deserialize can reject data meant
        /// for a different achievement.
        /// </summary>
        public class AchievementSerialized : ISerializedData
        {
            public string Id { get; set; }
            public bool IsCompleted { get; set; }
            public Objective.ObjectiveCondition.ObjectiveConditions.ObjectiveConditionsSerialized ObjectiveConditionsSerialized { get; set; }
        }
        
        
        [SerializeField, Tooltip("Not used for the moment !!")]
        private int sonyId;
        [SerializeField, Tooltip("Id used in SteamWorks")] 
        private string steamId = string.Empty;  
        [SerializeField]
        private string devId = string.Empty;
        [SerializeField]
        private Objective.ObjectiveCondition.ObjectiveConditions objectiveConditions;

        public string SteamId => steamId;

        public int SonyId => sonyId;

        public string Id => devId;

        public bool IsCompleted { get; protected set; }

        /// <summary>
        /// Null when Owner holds an Owner that is not an AchievementsOwner.
        /// </summary>
        public AchievementsOwner AchievementsOwner => Owner as AchievementsOwner;
        public Owner Owner { get; set; }
        
        /// <summary>
        /// Runs whenever the conditions may have changed; the IsCompleted check turns repeated
        /// calls after the unlock into no-ops.
        /// </summary>
        public void CheckObjectiveCompleted()
        {
            if (IsCompleted) return;
            if (!objectiveConditions.AreConditionsMet()) return;
            
            TPSingleton<AchievementManager>.Instance.UnlockAchievement(this);
            // Listeners are detached once the achievement unlocks, so later condition changes stop
            // calling back here.
            RemoveConditionsListeners();
            IsCompleted = true;
            AchievementsOwner.Log($"Achievement {Id} has been completed !", TPLib.Log.CLogLevel.VERBOSE, false, false);
        }

        public void RemoveConditionsListeners()
        {
            if (objectiveConditions == null) return;
            
            objectiveConditions.RemoveConditionsListeners();
        }

        public void Init(ISerializedData serializedData)
        {
            // This is false whenever the manager has no achievement handler, so in that case the
            // conditions are always set up.
            IsCompleted = TPSingleton<AchievementManager>.Instance.IsAchievementAlreadyUnlocked(this);
            if (IsCompleted) return;
            
            // The back reference is set before the conditions initialize, so they already point to
            // this achievement during their Init.
            objectiveConditions.LinkedObjective = this;
            objectiveConditions.Init(serializedData);

            AchievementsOwner?.Log($"Achievement {Id} initialized !", TPLib.Log.CLogLevel.DEBUG, false, false);
        }

        /// <summary>
        /// Lists the devIds of all achievements in both the run owner and the global owner for
        /// debug console arguments. An owner that is missing, or has no array, adds nothing, so the
        /// list can be empty.
        /// </summary>
        public class StringToAchievementIdConverter : StringToStringCollectionEntryConverter
        {
            protected override System.Collections.Generic.List<string> Entries
            {
                get
                {
                    var idList = new System.Collections.Generic.List<string>();

                    if (TPSingleton<AchievementManager>.Instance?.RunAchievementsOwner?.Achievements != null)
                    {
                        idList.AddRange(TPSingleton<AchievementManager>.Instance.RunAchievementsOwner.Achievements.Select(a => a.Id));
                    }

                    if (TPSingleton<AchievementManager>.Instance?.GlobalAchievementsOwner?.Achievements != null)
                    {
                        idList.AddRange(TPSingleton<AchievementManager>.Instance.GlobalAchievementsOwner.Achievements.Select(a => a.Id));
                    }

                    return idList;
                }
            }
        }

        public ISerializedData Serialize()
        {
            // ObjectiveConditionsSerialized ends up null if the conditions return data of another
            // type.
            var serializedData = new AchievementSerialized()
            {
                Id = devId,
                IsCompleted = IsCompleted,
                ObjectiveConditionsSerialized = objectiveConditions.Serialize() as Objective.ObjectiveCondition.ObjectiveConditions.ObjectiveConditionsSerialized
            };
            return serializedData;
        }

        public void Deserialize(ISerializedData serializedData)
        {
            var values = serializedData as AchievementSerialized;

            // Data that is not an AchievementSerialized, or that carries another devId, is ignored
            // and the current state is kept. A null conditions payload leaves the conditions
            // unchanged.
            if (values != null && values.Id == devId)
            {
                IsCompleted = values.IsCompleted;
                if (values.ObjectiveConditionsSerialized != null)
                {
                    objectiveConditions.Deserialize(values.ObjectiveConditionsSerialized);
                }
            }
        }
    }
}
