/*
 * Counts how much of one resource the player receives from trades and is met once the matching
 * achievement statistic reaches the top of the achievement's range. Init fetches that range from
 * the AchievementManager for the linked objective. Each OnResourcePaid event for the targeted
 * resource adds the paid amount to the statistic, logs progress and re-evaluates the condition.
 */
using Framework.Save;
using Kingdom.Run.Achievements;
using Kingdom.Run.Neighbourhood;
using Kingdom.Run.Resource;
using System;
using System.Linq;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    /// <summary>
    /// This <see cref="ObjectiveCondition"/> checks the total amount of the resource the player collects from trading
    /// </summary>
    [Serializable]
    public class ResourcesAmountFromTradingCondition : ObjectiveCondition
    {
        [UnityEngine.SerializeField]
        private Resource.Resource targetedResource;
        [UnityEngine.SerializeField]
        private AchievementStat achievementStat = default;

        private Vector2 achievementRange = Vector2.zero;

        public override void Init()
        {
            base.Init();

            // The linked objective is cast to an Achievement. Afterwards, only the range's y
            // component is read, and it serves as the target.
            this.achievementRange = AchievementManager.Instance.GetAchievementRange(this.LinkedObjective as Run.Achievements.Achievement);

        }

        protected override bool CheckConditionMet()
        {
            return AchievementManager.Instance.GetAchievementProgression(this.achievementStat) >= this.achievementRange.y;
        }

        protected override void RegisterEvents()
        {
            TradingSpaceInfo.OnResourcePaid += ResourcePaid;
        }

        protected override void UnregisterEvents()
        {
            TradingSpaceInfo.OnResourcePaid -= ResourcePaid;
        }

        private void ResourcePaid(Resource.Resource resource, int amount)
        {
            // Resources are matched by Id, so payments of any other resource leave the statistic
            // unchanged.
            if (this.IsConditionMet || this.targetedResource.Id != resource.Id)
                return;

            AchievementManager.Instance.IncreaseAchievementProgression(this.achievementStat, amount, true);

            this.LinkedObjective.Owner.Log($"Achievement/Objective {this.LinkedObjective.Id} : New deal paid to get {resource.Id}, progression : {AchievementManager.Instance.GetAchievementProgression(this.achievementStat)}/{achievementRange.y}");

            UpdateConditionProgress();
        }
    }
}
