/*
 * Defines an achievement statistic asset that pairs a Steam stat id with a developer id; instances
 * are what the manager's progression calls take as IAchievementStat. Its nested converter supplies
 * the debug console with stat devIds.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using TPLib;
using TPLib.Debugging.Console;
using UnityEngine;
using System.Linq;
using Framework.Steam.Achievements;

namespace Kingdom.Run.Achievements
{
    [CreateAssetMenu(fileName = "Achievement Stat 01", menuName = "Kingdom/Achievements/New Achievement Stat")]
    public class AchievementStat : SerializedScriptableObject, IAchievementStat
    {

        [SerializeField, Tooltip("Not used for the moment !!")]
        private int sonyId;
        
        [SerializeField, Tooltip("Id used in SteamWorks")] 
        private string steamId = string.Empty;  

        [SerializeField]
        private string devId = string.Empty;

        public string SteamId => steamId;

        public int SonyId => sonyId;

        public string Id => devId;
        
        public class StringToAchievementStatIdConverter : StringToStringCollectionEntryConverter
        {
            /// <summary>
            /// Only the run owner's stats are listed, so stats held only by the global owner don't
            /// appear as choices.
            /// </summary>
            protected override List<string> Entries => TPSingleton<AchievementManager>.Instance.RunAchievementsOwner.AchievementStats.Select(a => a.Id).ToList();
        }
    }
}
