/*
 * Gives a married couple one new topic that neither spouse holds, taking the place of a liked
 * topic on each side. A candidate is drawn at random from all configured topics the couple does
 * not have. Each spouse then gives up their first liked topic on which the other's opinion is not
 * Same. Both replacements must be found before anything changes. A history line is added when the
 * event has sentence keys.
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
using Random = UnityEngine.Random;

namespace Kingdom.Run.Couple.CoupleEvent
{
    [System.Serializable]
    public class AddLikedTopicCoupleEffect : CoupleEventEffect
    {
        public override string EffectDescriptionLoca => Localizer.Get(EffectDescriptionKey);

        public override void TriggerEffect(MarriedCouple marriedCouple)
        {
            // Missing or unmarried couples are skipped before the base call, so the sentence key
            // index keeps its previous value.
            if (marriedCouple == null || marriedCouple.IsMarried() == false)
            {
                return;
            }
            
            // This must run before GetLocaKey is used below, because it chooses which sentence key
            // that call returns.
            base.TriggerEffect(marriedCouple);

            // Candidate ids are every configured topic minus those already held by either spouse.
            // If both spouses hold every configured topic, the list is empty and the effect does
            // nothing.
            var availableTopicIds = TPSingleton<SettingsLinker>.Instance.TopicGlobalSettings.AllTopicItems.Items.Select(topic => topic.Id).ToList();
            marriedCouple.Owner.TopicsOwner.Topics.Values.ForEach(topic => availableTopicIds.Remove(topic.Id));
            marriedCouple.Partner.TopicsOwner.Topics.Values.ForEach(topic => availableTopicIds.Remove(topic.Id));

            if (availableTopicIds.Count > 0)
            {
                // The maximum is exclusive here, so with 4 candidates the index is 0 to 3.
                var index = UnityEngine.Random.Range(0, availableTopicIds.Count );
                var newTopicId = availableTopicIds[index];

                Villager.Topic.Topic ownerTopicToReplace = null;
                Villager.Topic.Topic partnerTopicToReplace = null;
                
                foreach (var topic in marriedCouple.Owner.TopicsOwner.Topics.Values)
                {
                    // Only the owner's liked topics qualify, and only those on which the partner's
                    // opinion is not Same. The loop stops at the first match in dictionary
                    // enumeration order.
                    if (topic.IsLiked && marriedCouple.Owner.TopicsOwner.GetOtherVillagerTopicOpinion(marriedCouple.Partner, topic) != Villager.Topic.Topic.TopicOpinion.Same)
                    {
                        ownerTopicToReplace = topic;
                        break;
                    }
                }

                foreach (var topic in marriedCouple.Partner.TopicsOwner.Topics.Values)
                {
                    // The same test is applied from the partner's side, looking at the owner's
                    // opinion.
                    if (topic.IsLiked && marriedCouple.Partner.TopicsOwner.GetOtherVillagerTopicOpinion(marriedCouple.Owner, topic) != Villager.Topic.Topic.TopicOpinion.Same)
                    {
                        partnerTopicToReplace = topic;
                        break;
                    }
                }

                // Both spouses are changed together or not at all, so the couple always ends up
                // sharing the new topic.
                if (ownerTopicToReplace != null && partnerTopicToReplace != null)
                {
                    marriedCouple.Owner.TopicsOwner.ReplaceTopic(ownerTopicToReplace.Id, newTopicId);
                    marriedCouple.Partner.TopicsOwner.ReplaceTopic(partnerTopicToReplace.Id, newTopicId);
                
                    if (HasLocaKeys)
                    {
                        // The topic name is read from the owner's topics by newTopicId after
                        // replacement, and is wrapped in bold and the configured topic colour.
                        marriedCouple.CoupleHistory.AddHistoryLine(new Localizer.ParameterizedLocalizationLine(GetLocaKey(), marriedCouple.Owner.Identity.FirstName, marriedCouple.Partner.Identity.FirstName, "<b><color=#" + TPSingleton<TownManager>.Instance.DatingOwner.CoupleHistorySettings.GetTopicColorCode() + ">" + Localizer.Get(marriedCouple.Owner.TopicsOwner.Topics[newTopicId].NameLocaKey) + "</color></b>"));
                    }
                }
            }
        }
    }
}
