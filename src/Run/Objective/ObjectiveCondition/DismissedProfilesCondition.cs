/*
 * Counts dismissed dating profiles in a shared achievement stat and is met once that stat reaches
 * the upper bound of this achievement's range. Each dismissal raises the stat by one and refreshes
 * progress. The count is held by the achievement manager, not by this object.
 */
using Kingdom.Run.Achievements;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    public class DismissedProfilesCondition : ObjectiveCondition
    {
        [SerializeField] private AchievementStat achievementStat;
        
        /// <summary>
        /// Only y, the upper bound, is read; it stays zero until Init runs.
        /// </summary>
        private Vector2 achievementRange = Vector2.zero;
        
        public override void Init()
        {
            base.Init();

            // The as cast gives null when the linked objective isn't an Achievement.
            achievementRange = TPSingleton<AchievementManager>.Instance.GetAchievementRange(LinkedObjective as Achievement);
        }

        protected override bool CheckConditionMet()
        {
            return TPSingleton<AchievementManager>.Instance.GetAchievementProgression(achievementStat) >= achievementRange.y;
        }
        
        protected override void RegisterEvents()
        {
            TPSingleton<TownManager>.Instance.DatingOwner.MeetingSpace.OnDismissedProfile += DismissedProfile;
        }
        
        protected override void UnregisterEvents()
        {
            TPSingleton<TownManager>.Instance.DatingOwner.MeetingSpace.OnDismissedProfile -= DismissedProfile;
        }

        private void DismissedProfile()
        {
            // Once met, dismissals no longer raise the stat.
            if (IsConditionMet)
                return;
            
            TPSingleton<AchievementManager>.Instance.IncreaseAchievementProgression(achievementStat, 1, true);
            LinkedObjective.Owner.Log( $"Achievement/Objective {LinkedObjective.Id} : New Nope in dating, progression : {TPSingleton<AchievementManager>.Instance.GetAchievementProgression(achievementStat)}/{achievementRange.y}");
            UpdateConditionProgress();
        }
    }

}
