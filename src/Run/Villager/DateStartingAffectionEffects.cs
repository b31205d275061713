/*
 * Tracks one villager's trait effects that grant starting affection on dates, following the same
 * scheme as the answer-count caps but keeping the highest amount instead of the lowest. Adding or
 * removing an effect rebuilds one table entry: "Any" for effects not limited to a partner, or the
 * partner's id. Lookups take the larger of the general and partner values, with 0 as the floor.
 * GetStartingAffectionForCouple takes the larger bonus of both directions and is gated the same
 * way by answer-count effects.
 */
using Kingdom.Run.Couple;
using Kingdom.Run.Villager.Trait.TraitEffect;
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Run.Villager
{
    public class DateStartingAffectionEffects
    {
        public static class Constants
        {
            public const string AnyVillager = "Any";
        }

        private List<DateStartingAffectionTraitEffect> startingAffectionEffects = new List<DateStartingAffectionTraitEffect>();
        /// <summary>
        /// Current best amount per target; a key exists only while at least one effect in that
        /// scope applies.
        /// </summary>
        private Dictionary<string, float> dicoVillagerEffect = new Dictionary<string, float>();

        /// <summary>
        /// Example: owner grants 10 toward partner and partner grants 15 toward owner, so the
        /// couple starts at 15; with no effect either way it starts at 0.
        /// </summary>
        public static float GetStartingAffectionForCouple(Villager coupleOwner, Villager couplePartner)
        {
            float startingAffectionAmount = 0f;

            bool hasDateStartingAffectionEffect = coupleOwner.PassiveBonus.DateStartingAffectionEffects.HasEffectWithVillager(couplePartner.Id);
            bool isInvertedVillagerHasDateStartingAffectionEffect = couplePartner.PassiveBonus.DateStartingAffectionEffects.HasEffectWithVillager(coupleOwner.Id);

            if (hasDateStartingAffectionEffect || isInvertedVillagerHasDateStartingAffectionEffect)
            {
                // Starts at 0, which also acts as the floor when only the partner's direction has
                // an effect.
                float maximumBonus = 0;

                if (hasDateStartingAffectionEffect)
                    maximumBonus = coupleOwner.PassiveBonus.DateStartingAffectionEffects.GetStartingAffectionTowardVillager(couplePartner.Id);

                if (isInvertedVillagerHasDateStartingAffectionEffect)
                {
                    float invertedMaximumBonus = couplePartner.PassiveBonus.DateStartingAffectionEffects.GetStartingAffectionTowardVillager(coupleOwner.Id);

                    if (maximumBonus < invertedMaximumBonus)
                        maximumBonus = invertedMaximumBonus;
                }

                //check if the combine effect are enabled for the starting affections, so for date answers nb with date starting affection effect
                if (coupleOwner.PassiveBonus.DateAnswersNbEffects.HasEffectWithVillager(couplePartner.Id) || couplePartner.PassiveBonus.DateAnswersNbEffects.HasEffectWithVillager(coupleOwner.Id))
                {
                    // If the couple also has an answer-count effect, the bonus applies only when
                    // combining is enabled; otherwise it stays 0.
                    if (DatingSpace.Instance.CombineDateTraitEffects)
                        startingAffectionAmount = maximumBonus;
                }
                else
                    startingAffectionAmount = maximumBonus;
            }

            return startingAffectionAmount;
        }

        /// <summary>
        /// villagerId must match the effect's scope, empty for general effects or the partner's id,
        /// since only that entry is rebuilt.
        /// </summary>
        public void AddEffect(DateStartingAffectionTraitEffect newEffect, string villagerId)
        {
            startingAffectionEffects.Add(newEffect);
            UpdateCurrentStartingAffection(villagerId);
        }

        /// <summary>
        /// Returns the larger of the two values, each defaulting to 0; e.g. "Any" 10 and partner 25
        /// give 25, while a lone negative entry gives 0.
        /// </summary>
        public float GetStartingAffectionTowardVillager(string villagerId)
        {
            //Default Minimum start affection
            float startAffection = 0f;
            float specificVillagerStartAffection = 0f;

            if (dicoVillagerEffect.ContainsKey(Constants.AnyVillager))
                startAffection = dicoVillagerEffect[Constants.AnyVillager];
            if (dicoVillagerEffect.ContainsKey(villagerId))
                specificVillagerStartAffection = dicoVillagerEffect[villagerId];

            return startAffection > specificVillagerStartAffection ? startAffection : specificVillagerStartAffection;
        }

        public bool HasEffectWithVillager(string villagerId)
        {
            return dicoVillagerEffect.ContainsKey(Constants.AnyVillager) || dicoVillagerEffect.ContainsKey(villagerId);
        }

        public void RemoveEffect(DateStartingAffectionTraitEffect effectToRemove, string villagerId)
        {
            // Matches by StartingAffectionAmount and scope, so the first equal effect is removed
            // rather than the given instance.
            DateStartingAffectionTraitEffect effectCopy = startingAffectionEffects.Find(anEffect => anEffect.StartingAffectionAmount == effectToRemove.StartingAffectionAmount &&
                (villagerId == string.Empty ? !anEffect.OnlyAffectRelationshipPartner : anEffect.OtherVillagerId == villagerId));

            if (effectCopy != null)
                startingAffectionEffects.Remove(effectCopy);

            UpdateCurrentStartingAffection(villagerId);
        }

        /// <summary>
        /// Keeps the highest amount in one scope starting from -1, which marks none found; the
        /// scope's key is deleted when nothing applies and other keys stay as they are.
        /// </summary>
        protected void UpdateCurrentStartingAffection(string villagerId = "")
        {
            float newStartAffection = -1;
            if (startingAffectionEffects.Count > 0)
            {
                for (int i = 0; i < startingAffectionEffects.Count; i++)
                {
                    DateStartingAffectionTraitEffect anEffect = startingAffectionEffects[i];

                    if (villagerId == string.Empty)
                    {
                        if (!anEffect.OnlyAffectRelationshipPartner && newStartAffection < anEffect.StartingAffectionAmount)
                            newStartAffection = anEffect.StartingAffectionAmount;
                    }
                    else
                    {
                        if (anEffect.OnlyAffectRelationshipPartner && anEffect.OtherVillagerId == villagerId && newStartAffection < anEffect.StartingAffectionAmount)
                            newStartAffection = anEffect.StartingAffectionAmount;
                    }
                }
            }

            string targetId = villagerId == string.Empty ? Constants.AnyVillager : villagerId;
            if (newStartAffection == -1f)
            {
                if (dicoVillagerEffect.ContainsKey(targetId))
                    dicoVillagerEffect.Remove(targetId);
            }
            else
            {
                if (dicoVillagerEffect.ContainsKey(targetId))
                    dicoVillagerEffect[targetId] = newStartAffection;
                else
                    dicoVillagerEffect.Add(targetId, newStartAffection);
            }
        }

        /// <summary>
        /// Clears all effects and amounts together.
        /// </summary>
        public void Reset()
        {
            dicoVillagerEffect.Clear();
            startingAffectionEffects.Clear();
        }
    }
}
