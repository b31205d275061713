/*
 * Computes an affinity score between 0 and 1 for two villagers by adding signed contributions to
 * one float passed by reference through a chain of helpers. GetAffinity starts from the configured
 * base chance and adds natural bonuses (class, age, charisma, morale), special bonuses in both
 * directions, the sexual orientation malus, topic agreement and disagreement, and trait bonuses.
 * It clamps only at the very end. Tuning values come from the dating owner's affinity settings,
 * and a logging flag travels with the running total so each step can write to the developer
 * console.
 */
namespace Kingdom.Run.Villager.Affinity
{
    using UnityEngine;
    using Framework;
    using TPLib;
    using TPLib.Debugging;
    using TPLib.Localization;
    using Kingdom.Run.Couple;
    using Kingdom.Run.Villager;
    using Kingdom.Run.Villager.Identity;
    using TMPro;
    using Kingdom.Run.Town;

    /// <summary>
    /// Class to make calculation between two villagers.
    /// </summary>
    public static class CoupleAffinityCalculation
    {
        /// <summary>
        /// This is an expression-bodied property, so it is read again on every access through the
        /// town manager singleton; every helper below that uses a setting goes through it.
        /// </summary>
        public static AffinitySettings AffinitySettings => TPSingleton<TownManager>.Instance.DatingOwner.AffinitySettings;

        /// <summary>
        /// Adds the owner's stored bonus toward the target, keyed by the target's Id, if there is
        /// one; otherwise affinity is unchanged. It works in one direction only, which is why
        /// GetAffinity calls it twice with the arguments swapped. Example: if A holds 0.1 for B and
        /// B holds nothing for A, the total rises by 0.1.
        /// </summary>
        public static void ComputeAffinitySpecialBonus(Villager ownerVillager, Villager targetVillager, ref float affinity, bool isLoggingInConsole)
        {
            if (ownerVillager.AffinitiesOwner.AffinityBonuses.ContainsKey(targetVillager.Id))
            {
                affinity += ownerVillager.AffinitiesOwner.AffinityBonuses[targetVillager.Id];

                if (isLoggingInConsole)
                {
                    TPSingleton<DebugManager>.Instance.LogDevConsole($"- {ownerVillager.Id} has a special affinity bonus for {targetVillager.Id} ({ownerVillager.AffinitiesOwner.AffinityBonuses[targetVillager.Id]}). Affinity total is now at {affinity}.");
                }
            }
            else if (isLoggingInConsole)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsole($"- {ownerVillager.Id} does not have a special affinity bonus for {targetVillager.Id}. Affinity total is now at {affinity}.");
            }
        }

        /// <summary>
        /// Returns 0 when either villager is null, before any settings are read. Running totals may
        /// go below 0 or above 1 between steps; because each helper only adds or subtracts, the
        /// order of the helpers mainly changes what the log shows.
        /// </summary>
        public static float GetAffinity(Villager firstVillager, Villager secondVillager, bool isLoggingInConsole = false)
        {
            // Initialize value
            float affinity = 0;

            // Initialize villagers
            if(firstVillager == null || secondVillager == null) { return affinity; }

            // -----Log
            if (isLoggingInConsole)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsole("Starts affinity calculation between " + firstVillager.Id + " and " + secondVillager.Id + ".");
            }

            // Compute Bonus and Malus

            // Affinity BaseChance : if initiales affinity is : BaseChance
            affinity += AffinitySettings.BaseChance;

            // -----Log
            if (isLoggingInConsole)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsole($"- Adding BaseChance ({AffinitySettings.BaseChance}). Affinity total is now {affinity}.");
            }

            // Natural affinity bonus
            ComputeNaturalAffinityBonus(firstVillager, secondVillager, ref affinity, isLoggingInConsole);

            // Special affinity bonus
            ComputeAffinitySpecialBonus(firstVillager, secondVillager, ref affinity, isLoggingInConsole);
            // The same check with the roles reversed, so a bonus held by either villager toward
            // the other counts, and both apply when both exist.
            ComputeAffinitySpecialBonus(secondVillager, firstVillager, ref affinity, isLoggingInConsole);

            // Sexual orientation
            ComputeSexualOrientationMalus(firstVillager, secondVillager, ref affinity, isLoggingInConsole);

            // Topics
            ComputeTopics(firstVillager, secondVillager, ref affinity, isLoggingInConsole);

            // Traits
            ComputeTraitBonus(firstVillager, secondVillager, ref affinity, isLoggingInConsole);

            // Bounds the final sum: a raw total of 1.3 returns 1, and a total of -0.2 returns 0.
            affinity = Mathf.Clamp01(affinity);

            // -----Log
            if (isLoggingInConsole)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsole($"\nEnd of affinity calculation between {firstVillager.Id} and {secondVillager.Id}. Affinity total is {affinity}.");
            }

            return affinity;
        }

        #region Bonus and Malus

        /// <summary>
        /// The absolute age difference is compared to AgeRange inclusively. Ages 25 and 30 with an
        /// AgeRange of 5 give a gap of 5, which still earns AgeBonusValue; a gap of 6 adds nothing.
        /// </summary>
        public static void ComputeAgeBonus(Villager firstVillager, Villager secondVillager, ref float affinity, bool isLoggingInConsole)
        {
            var hasAgeRangeBonus = (Mathf.Abs(firstVillager.Identity.PhysicalIdentity.PhysicalAging.Age - secondVillager.Identity.PhysicalIdentity.PhysicalAging.Age) <= AffinitySettings.AgeRange); // AgeGapRange Bonus : if gap < AgeGap --> bonus = AgeBonus
            affinity += hasAgeRangeBonus ? AffinitySettings.AgeBonusValue : 0;

            // -----Log
            if (isLoggingInConsole)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsole($"- {(hasAgeRangeBonus ? $"Has a age range bonus ({AffinitySettings.AgeBonusValue})" : "No age range bonus")}. Affinity total is now at {affinity}.\n");
            }
        }

        /// <summary>
        /// Adds a bonus for one villager only, taken from the dating owner's charisma bonus
        /// settings rather than from AffinitySettings. ComputeNaturalAffinityBonus calls it once
        /// for each villager so that both contribute.
        /// </summary>
        public static void ComputeCharismaBonus(Villager villager, ref float affinity, bool isLoggingInConsole = false)
        {
            var charismaBonusValue = TPSingleton<TownManager>.Instance.DatingOwner.CharismaBonusSettings.GetValue(villager); // CharismaBonus : charisma give a bonus (cf. Table)
            affinity += charismaBonusValue;

            // -----Log
            if (isLoggingInConsole)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsole($"- Add {villager.Id} charisma bonus ({charismaBonusValue}). Affinity total is now {affinity}.");
            }
        }

        /// <summary>
        /// Compares the Ids of both current classes; equal Ids add SameClassBonusValue, otherwise
        /// nothing is added.
        /// </summary>
        public static void ComputeClassBonus(Villager firstVillager, Villager secondVillager, ref float affinity, bool isLoggingInConsole)
        {
            bool hasSameClassBonus = firstVillager.ClassesOwner.CurrentClass.Id == secondVillager.ClassesOwner.CurrentClass.Id; // SameClass Bonus : if same class --> bonus = SameClassBonusValue
            affinity += hasSameClassBonus ? AffinitySettings.SameClassBonusValue : 0;

            // -----Log
            if (isLoggingInConsole)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsole($"\n- {(hasSameClassBonus ? $"Has a same class bonus ({AffinitySettings.SameClassBonusValue})" : "No same class bonus")}. Affinity total is now at {affinity}.");
            }
        }

        public static void ComputeMoraleBonus(Villager villager, ref float affinity, bool isLoggingInConsole = false)
        {
            // The stat to read comes from AffinitySettings.StatBonus. Its current ratio is mapped
            // to a bonus through StatBonusRange.
            var moraleBonus = AffinitySettings.StatBonusRange.FindValueInRange(villager.StatsOwner.GetStatById(AffinitySettings.StatBonus.Id).GetCurrentRatio()); // MoraleBonus :  Morale give a bonus (cf. Table)
            affinity += moraleBonus;

            // -----Log
            if (isLoggingInConsole)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsole($"- Add {villager.Id} morale bonus ({moraleBonus}). Affinity total is now {affinity}.");
            }
        }

        /// <summary>
        /// Groups the pair-level bonuses (class, age) with the per-villager ones (charisma and
        /// morale, each applied once for each villager), so a pair receives six contributions here,
        /// some of which may be zero.
        /// </summary>
        public static void ComputeNaturalAffinityBonus(Villager firstVillager, Villager secondVillager, ref float affinity, bool isLoggingInConsole = false)
        {
            ComputeClassBonus(firstVillager, secondVillager, ref affinity, isLoggingInConsole);
            ComputeAgeBonus(firstVillager, secondVillager, ref affinity, isLoggingInConsole);

            ComputeCharismaBonus(firstVillager, ref affinity, isLoggingInConsole);
            ComputeCharismaBonus(secondVillager, ref affinity, isLoggingInConsole);

            ComputeMoraleBonus(firstVillager, ref affinity, isLoggingInConsole);
            ComputeMoraleBonus(secondVillager, ref affinity, isLoggingInConsole);
        }

        /// <summary>
        /// Counts one incompatibility for each villager whose orientation is not Both and differs
        /// from the other villager's sex, then subtracts that count times
        /// SexualOrientationIncompatibleMalus. Example: if only one villager's orientation fails to
        /// match the other's sex, the count is 1 and one malus is subtracted; if neither matches,
        /// two are subtracted.
        /// </summary>
        public static void ComputeSexualOrientationMalus(Villager firstVillager, Villager secondVillager, ref float affinity, bool isLoggingInConsole = false)
        {
            // Bonus of SexualOrientation base on sex matching
            int numIncompatibleMatch = 0;
            if (firstVillager.Identity.SexualOrientation != PhysicalIdentity.Sex.Both && firstVillager.Identity.SexualOrientation != secondVillager.Identity.PhysicalIdentity.VillagerSex) { numIncompatibleMatch++; }
            if (secondVillager.Identity.SexualOrientation != PhysicalIdentity.Sex.Both && secondVillager.Identity.SexualOrientation != firstVillager.Identity.PhysicalIdentity.VillagerSex) { numIncompatibleMatch++; }

            var orientationMalus = numIncompatibleMatch * AffinitySettings.SexualOrientationIncompatibleMalus;
            affinity -= orientationMalus;

            // -----Log
            if (isLoggingInConsole)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsole($"\n- Add sexual orientation malus ({-orientationMalus}), {firstVillager.Id} orientation: {firstVillager.Identity.SexualOrientation}, {secondVillager.Id} orientation: {secondVillager.Identity.SexualOrientation}. Affinity total is now {affinity}.");
            }
        }

        /// <summary>
        /// Runs ComputeTopicsInterest in both directions. That step applies the per-topic bonuses
        /// and maluses and sets the shared agreement and disagreement flags. This method then adds
        /// at most one MutualAgreementUniqueBonus and subtracts at most one
        /// MutualDisagreementUniqueMalus, however many topics matched. Both can apply in the same
        /// calculation.
        /// </summary>
        public static void ComputeTopics(Villager firstVillager, Villager secondVillager, ref float affinity, bool isLoggingInConsole)
        {
            bool mutualTopicAgreement = false; // At least one topic
            bool mutualTopicDisagreement = false; // At least one topic

            // Liked and disliked counts are kept separately for each direction, so the fallback
            // below can require at least one on each villager's own side.
            int topicLikedNbWithConditions = 0;
            int topicDislikeNbWithConditions = 0;

            int secondTopicLikedNbWithConditions = 0;
            int secondTopicDislikeNbWithConditions = 0;

            ComputeTopicsInterest(firstVillager, secondVillager, ref affinity, isLoggingInConsole, ref mutualTopicAgreement, ref mutualTopicDisagreement, ref topicLikedNbWithConditions, ref topicDislikeNbWithConditions);
            // The two flags are shared by both calls, so a Same or Different topic found in either
            // direction is enough to set them.
            ComputeTopicsInterest(secondVillager, firstVillager, ref affinity, isLoggingInConsole, ref mutualTopicAgreement, ref mutualTopicDisagreement, ref secondTopicLikedNbWithConditions, ref secondTopicDislikeNbWithConditions);

            // The purpose of this part of the code is to enable sympathy when
            // villagers doesn't have any direct topic in common but share interest and aversion toward topics.
            if (!mutualTopicAgreement && topicLikedNbWithConditions > 0 && secondTopicLikedNbWithConditions > 0)
            {
                // Fallback when there is no directly shared opinion. Example: A counts 2 liked
                // topics that match conditions and B counts 1, so the flag becomes true and the
                // unique agreement bonus is still earned.
                mutualTopicAgreement = true;
            }

            if (!mutualTopicDisagreement && topicDislikeNbWithConditions > 0 && secondTopicDislikeNbWithConditions > 0)
            {
                // The same fallback for disagreement: each side having at least one disliked topic
                // that matches conditions triggers the unique malus.
                mutualTopicDisagreement = true;
            }

            // Topics agreement mutual --> Bonus (cf Table)
            affinity += mutualTopicAgreement ? AffinitySettings.MutualAgreementUniqueBonus : 0;

            // -----Log
            if (isLoggingInConsole)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsole($"\n- {(mutualTopicAgreement ? $"Has an agreement bonus ({AffinitySettings.MutualAgreementUniqueBonus})" : "No agreement bonus")}. Affinity total is now at {affinity}.");
            }

            // Topics disagreement mutual --> Malus (cf Table)
            affinity -= mutualTopicDisagreement ? AffinitySettings.MutualDisagreementUniqueMalus : 0;

            // -----Log
            if (isLoggingInConsole)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsole($"- {(mutualTopicDisagreement ? $"Has a disagreement malus ({-AffinitySettings.MutualDisagreementUniqueMalus})" : "No disagreement malus")}. Affinity total is now at {affinity}.");
            }
        }

        /// <summary>
        /// Walks every topic of the first villager and asks that villager's topics owner how the
        /// second villager relates to it. Same and Different adjust affinity and set the mutual
        /// flags. NotMutualButMatchesConditions adds or subtracts the liked or disliked amount and
        /// increments the matching counter. NoOpinion only logs. Any other opinion value leaves
        /// affinity and the flags unchanged.
        /// </summary>
        private static void ComputeTopicsInterest(Villager firstVillager, Villager secondVillager, ref float affinity, bool isLoggingInConsole, ref bool mutualTopicAgreement, ref bool mutualTopicDisagreement, ref int topicLikedNbWithConditions, ref int topicDislikeNbWithConditions)
        {
            // -----Log
            if (isLoggingInConsole)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsole($"\n- {firstVillager.Id} topics: ");
            }

            Topic.Topic.TopicOpinion opinion = Topic.Topic.TopicOpinion.None;

            // For all firstVillager's topics
            // Topics agreement mutual --> Bonus (cf Table) || Topics disagreement mutual --> Malus (cf Table)
            // Topics conditions satisfied (icon pop) --> Bonus or Malus (cf Table)
            // Topics conditions not satisfied (no icon pop) --> none --> none
            foreach (Topic.Topic topic in firstVillager.TopicsOwner.Topics.Values)
            {
                opinion = firstVillager.TopicsOwner.GetOtherVillagerTopicOpinion(secondVillager, topic);

                switch (opinion)
                {
                    // Mutual topic : same interest
                    case Topic.Topic.TopicOpinion.Same:
                        affinity += AffinitySettings.TopicSameInterestBonus;
                        mutualTopicAgreement = true;

                        // -----Log
                        if (isLoggingInConsole)
                        {
                            TPSingleton<DebugManager>.Instance.LogDevConsole($"- Mutual, same interest in <{topic.Id}>, bonus ({AffinitySettings.TopicSameInterestBonus}). Affinity total is now at {affinity}.");
                        }
                        break;

                    // Mutual topic : different interest
                    case Topic.Topic.TopicOpinion.Different:
                        affinity -= AffinitySettings.TopicDifferentInterestMalus;
                        mutualTopicDisagreement = true;

                        // -----Log
                        if (isLoggingInConsole)
                        {
                            TPSingleton<DebugManager>.Instance.LogDevConsole($"- Mutual, different interest in <{topic.Id}>, malus ({-AffinitySettings.TopicDifferentInterestMalus}). Affinity total is now at {affinity}.");
                        }
                        break;

                    // Not mutual topic :
                    case Topic.Topic.TopicOpinion.NotMutualButMatchesConditions:

                        // Personal conditions for this specific topic.
                        if (topic.IsLiked)
                        {
                            affinity += AffinitySettings.TopicLikedNotMutualBonus;
                            topicLikedNbWithConditions++;

                            // -----Log
                            if (isLoggingInConsole)
                            {
                                TPSingleton<DebugManager>.Instance.LogDevConsole($"- Not mutual, like for <{topic.Id}>, bonus ({AffinitySettings.TopicLikedNotMutualBonus}). Affinity total is now at {affinity}.");
                            }
                        }
                        else
                        {
                            affinity -= AffinitySettings.TopicDislikedNotMutualMalus;
                            topicDislikeNbWithConditions++;

                            // -----Log
                            if (isLoggingInConsole)
                            {
                                TPSingleton<DebugManager>.Instance.LogDevConsole($"- Not mutual, dislike for <{topic.Id}>, malus ({-AffinitySettings.TopicDislikedNotMutualMalus}). Affinity total is now at {affinity}.");
                            }
                        }
                        break;

                    case Topic.Topic.TopicOpinion.NoOpinion:
                        // -----Log
                        if (isLoggingInConsole)
                        {
                            TPSingleton<DebugManager>.Instance.LogDevConsole($"- Neutral opinion on <{topic.Id}>. Affinity total is now at {affinity}.");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Each villager's passive bonus is asked for its affinity bonus toward the other, and the
        /// two values are summed before being added, so traits on either side count. The log
        /// reports only the combined value.
        /// </summary>
        public static void ComputeTraitBonus(Villager firstVillager, Villager secondVillager, ref float affinity, bool isLoggingInConsole = false)
        {
            float traitBonus = 0;

            // Bonus is added symmetrically, from each villager toward the other.
            traitBonus += firstVillager.PassiveBonus.GetAffinityBonus(firstVillager, secondVillager);
            traitBonus += secondVillager.PassiveBonus.GetAffinityBonus(secondVillager, firstVillager);

            affinity += traitBonus;

            // -----Log
            if (isLoggingInConsole)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsole($"- Add {firstVillager.Id} trait bonus toward {secondVillager.Id}, result : ({traitBonus}). Affinity total is now {affinity}.");
            }
        }
        #endregion Bonus and Malus
    }
}
