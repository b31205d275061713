/*
 * Becomes met when the villager in the castle owner slot has at least minimumTopicNeeded of the
 * configured topics, each with the expected liked state. Every castle change recounts from zero
 * against that villager's current topics. The scan stops as soon as the count reaches the minimum,
 * and progress is pushed at that point.
 */
using System.Collections.Generic;
using System.Linq;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Topic;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    public class CrownedSovereignWithTopicsCondition : ObjectiveCondition
    {
        [SerializeField] private MarriedWithTopicsCondition.MarriedTopic[] topics;
        [SerializeField] private int minimumTopicNeeded;

        private int currentAmountOfTopic;
        
        protected override bool CheckConditionMet()
        {
            return currentAmountOfTopic >= minimumTopicNeeded;
        }

        protected override void RegisterEvents()
        {
            Castle.OnCastleChanged += CheckSovereignTopics;
        }

        protected override void UnregisterEvents()
        {
            Castle.OnCastleChanged -= CheckSovereignTopics;
        }

        private void CheckSovereignTopics()
        {
            // With no villager in the owner slot there is nothing to count, so the previous count
            // is kept.
            if (IsConditionMet || TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OwnerSlot.Villager == null)
                return;

            List<Topic> villagerTopics = TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OwnerSlot.Villager.TopicsOwner.Topics.Values.ToList();

            // The count is rebuilt on every check, so a new sovereign can lower it.
            currentAmountOfTopic = 0;
            for (int i = 0; i < topics.Length; i++)
            {
                if (currentAmountOfTopic >= minimumTopicNeeded)
                    break;
                
                Topic topicFound = villagerTopics.FirstOrDefault(x => x.Id == topics[i].TargetTopic.Id);
                if (topicFound != null)
                {
                    // The topic must exist and its liked flag must equal the entry's; for example,
                    // an entry with IsLiked false matches only a disliked topic.
                    if (topicFound.IsLiked == topics[i].IsLiked)
                    {
                        currentAmountOfTopic ++;
                        // Progress is pushed only when the minimum is reached; a partial count
                        // stays in currentAmountOfTopic alone.
                        if (CheckConditionMet())
                        {
                            UpdateConditionProgress();
                            return;
                        }
                    }
                }
            }
        }
    }

}
