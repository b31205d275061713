/*
 * Groups the achievement and stat assets of one scope and drives their setup and saving. The
 * manager builds a runtime instance from an inspector template with Copy, then calls Init, which
 * binds each achievement to this owner and initializes it with the owner's save data. Serialize
 * writes one entry per achievement in array order, and Deserialize matches saved entries back to
 * achievements by devId.
 */
using System;
using Framework;
using Framework.Save;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Achievements
{
    [CreateAssetMenu(fileName = "Achievement Owner 01", menuName = "Kingdom/Achievements/New Owner")]
    public class AchievementsOwner : Owner, ISerializable
    {
        public class AchievementsOwnerSerialized : ISerializedData
        {
            public Achievement.AchievementSerialized[] AchievementsSerialized { get; set; }
        }
        
        
        [SerializeField]
        private Achievement[] achievements;
        [SerializeField] 
        private AchievementStat[] achievementStats;

        public Achievement[] Achievements => achievements;

        public AchievementStat[] AchievementStats => achievementStats;

        public override void Copy(Owner ownerToCopy)
        {
            base.Copy(ownerToCopy);

            var newOwnerToCopy = ownerToCopy as AchievementsOwner;
            // Array references are assigned, so the copy and the template share the same arrays
            // and the same Achievement objects.
            achievements = newOwnerToCopy.achievements;
            achievementStats = newOwnerToCopy.AchievementStats;
        }

        public override void Init(ISerializedData serializedData = null)
        {
            base.Init(serializedData);

            for (var i = 0; i < achievements.Length; i++)
            {
                // Owner is set before each Init because Achievement.Init logs through its owner.
                achievements[i].Owner = this;
                achievements[i].Init(serializedData);
            }
        }

        public Achievement GetAchievementByDevId(string devId)
        {
            // Returns null when no achievement has that devId; if devIds repeat, the first one in
            // the array is returned.
            return Array.Find(achievements, anAchievement => anAchievement.Id == devId);
        }

        public AchievementStat GetAchievementStatByDevId(string devId)
        {
            return Array.Find(achievementStats, anAchievement => anAchievement.Id == devId);
        }

        public void Deserialize(ISerializedData serializedData)
        {
            var values = serializedData as AchievementsOwnerSerialized;

            if (values != null)
            {
                // Saved entries whose devId matches no achievement are logged as a warning and
                // skipped. Achievements with no saved entry keep their current state.
                foreach (var achievementSerialized in values.AchievementsSerialized)
                {
                    var achievement = GetAchievementByDevId(achievementSerialized.Id);
                    if (achievement != null)
                    {
                        achievement.Deserialize(achievementSerialized);
                    }
                    else
                    {
                        LogWarning($"A saved Achievement with id {achievementSerialized.Id} couldn't be found and loaded !", TPLib.Log.CLogLevel.WARNING, false, false);
                    }
                }
            }
        }

        public ISerializedData Serialize()
        {
            var serializedData = new AchievementsOwnerSerialized();
            
            serializedData.AchievementsSerialized = new Achievement.AchievementSerialized[achievements.Length];
            for (var i = 0; i < achievements.Length; i++)
            {
                serializedData.AchievementsSerialized[i] = achievements[i].Serialize() as Achievement.AchievementSerialized;
            }
            return serializedData;
        }
    }
}
