/*
 * Gives a married couple one new topic that neither spouse holds yet, by swapping out one topic
 * from each spouse. It builds the candidate pool from the global topic settings, picks one at
 * random, and then looks for a topic to replace on each side. The swap only happens if both sides
 * have a suitable topic. When the event has sentence keys, it also writes a line to the couple's
 * history naming both spouses and the new topic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework;
using Kingdom.Application.Generic;
using Kingdom.Run.Villager.Topic;
using Kingdom.Run.Town;
using Sirenix.Utilities;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Couple.CoupleEvent
{
    [System.Serializable]
    public class AddDislikedTopicCoupleEffect : CoupleEventEffect
    {
        public override string EffectDescriptionLoca => Localizer.Get(EffectDescriptionKey);

        public override void TriggerEffect(MarriedCouple marriedCouple)
        {
            // Couples that are missing or no longer married are ignored, so nothing is rerolled or
            // changed.
            if (marriedCouple == null || marriedCouple.IsMarried() == false)
            {
                return;
            }
            // The base call picks the random sentence key index first, which GetLocaKey reads
            // further down.
            base.TriggerEffect(marriedCouple);

            // The pool starts as every configured topic id. Any id held by either spouse is then
            // removed. For example, with 10 configured topics, and 3 held by each spouse with one
            // in common, 5 candidates remain. List.Remove drops only one occurrence per call.
            var availableTopicIds = TPSingleton<SettingsLinker>.Instance.TopicGlobalSettings.AllTopicItems.Items.Select(topic => topic.Id).ToList();
            marriedCouple.Owner.TopicsOwner.Topics.Values.ForEach(topic => availableTopicIds.Remove(topic.Id));
            marriedCouple.Partner.TopicsOwner.Topics.Values.ForEach(topic => availableTopicIds.Remove(topic.Id));

            if (availableTopicIds.Count > 0)
            {
                // The integer overload of Random.Range excludes the maximum, so the index stays
                // within the list.
                var index = UnityEngine.Random.Range(0, availableTopicIds.Count );
                var newTopicId = availableTopicIds[index];

                Villager.Topic.Topic ownerTopicToReplace = null;
                Villager.Topic.Topic partnerTopicToReplace = null;
                
                foreach (var topic in marriedCouple.Owner.TopicsOwner.Topics.Values)
                {
                    // The owner gives up the first liked topic on which the partner's opinion is
                    // not Different.
                    if (topic.IsLiked && marriedCouple.Owner.TopicsOwner.GetOtherVillagerTopicOpinion(marriedCouple.Partner, topic) != Villager.Topic.Topic.TopicOpinion.Different)
                    {
                        ownerTopicToReplace = topic;
                        break;
                    }
                }

                foreach (var topic in marriedCouple.Partner.TopicsOwner.Topics.Values)
                {
                    // The partner gives up the first topic they do not like on which the owner's
                    // opinion is not Different.
                    if (topic.IsLiked == false && marriedCouple.Partner.TopicsOwner.GetOtherVillagerTopicOpinion(marriedCouple.Owner, topic) != Villager.Topic.Topic.TopicOpinion.Different)
                    {
                        partnerTopicToReplace = topic;
                        break;
                    }
                }

                // If either side has no match, neither spouse changes and no history line is
                // written, although the sentence key was already rerolled.
                if (ownerTopicToReplace != null && partnerTopicToReplace != null)
                {
                    marriedCouple.Owner.TopicsOwner.ReplaceTopic(ownerTopicToReplace.Id, newTopicId);
                    marriedCouple.Partner.TopicsOwner.ReplaceTopic(partnerTopicToReplace.Id, newTopicId);
                        
                    if (HasLocaKeys)
                    {
                        // The new topic's name is looked up in the owner's topics under
                        // newTopicId, so this relies on ReplaceTopic having stored it under that
                        // id.
                        marriedCouple.CoupleHistory.AddHistoryLine(new Localizer.ParameterizedLocalizationLine(GetLocaKey(), marriedCouple.Owner.Identity.FirstName, marriedCouple.Partner.Identity.FirstName, "<b><color=#" + TPSingleton<TownManager>.Instance.DatingOwner.CoupleHistorySettings.GetTopicColorCode() + ">" + Localizer.Get(marriedCouple.Owner.TopicsOwner.Topics[newTopicId].NameLocaKey) + "</color></b>"));
                    }
                }
            }
        }
    }
}
