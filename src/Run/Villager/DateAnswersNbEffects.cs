/*
 * Tracks one villager's trait effects that cap how many answers a date offers. AddEffect and
 * RemoveEffect edit the effect list, then rebuild one entry of the cap table: "Any" for effects
 * not limited to a partner, or the partner's id. Lookups read only that table, with
 * DefaultMaxAnswersNb as the ceiling. GetAnswersNbForCouple asks both villagers and keeps the
 * lower cap, gated by whether starting-affection effects also apply.
 */
using Kingdom.Run.Couple;
using Kingdom.Run.Villager.Trait.TraitEffect;
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Run.Villager
{
    public class DateAnswersNbEffects
    {
        public static class Constants
        {
            public const string AnyVillager = "Any";
        }

        private List<DateDecreaseAnswersNbTraitEffect> decreaseAnswersNbEffects = new List<DateDecreaseAnswersNbTraitEffect>();
        /// <summary>
        /// Current cap per target: the "Any" key for general effects, a villager id for
        /// partner-only ones. A key is absent when no effect applies to it.
        /// </summary>
        private Dictionary<string, int> dicoVillagerEffect = new Dictionary<string, int>();

        /// <summary>
        /// Example: owner caps toward partner at 3 and partner caps toward owner at 2, so the
        /// couple gets 2; with neither effect it gets DefaultMaxAnswersNb.
        /// </summary>
        public static int GetAnswersNbForCouple(Villager coupleOwner, Villager couplePartner)
        {
            int answerNb = DatingSpace.Instance.DatingScenesPlayer.DefaultMaxAnswersNb;

            bool hasDateDecreaseAnswersNbEffect = coupleOwner.PassiveBonus.DateAnswersNbEffects.HasEffectWithVillager(couplePartner.Id);
            bool isInvertedVillagerHasDateDecreaseAnswersNbEffect = couplePartner.PassiveBonus.DateAnswersNbEffects.HasEffectWithVillager(coupleOwner.Id);

            if (hasDateDecreaseAnswersNbEffect || isInvertedVillagerHasDateDecreaseAnswersNbEffect)
            {
                // -1 marks no cap found yet; at least one flag is true here, so it is always
                // replaced before use.
                int minAnswerNb = -1;

                if (hasDateDecreaseAnswersNbEffect)
                    minAnswerNb = coupleOwner.PassiveBonus.DateAnswersNbEffects.GetAnswersNbTowardVillager(couplePartner.Id);

                if (isInvertedVillagerHasDateDecreaseAnswersNbEffect)
                {
                    int invertedMaximumBonus = couplePartner.PassiveBonus.DateAnswersNbEffects.GetAnswersNbTowardVillager(coupleOwner.Id);

                    if (minAnswerNb == -1 || minAnswerNb > invertedMaximumBonus)
                        minAnswerNb = invertedMaximumBonus;
                }

                //check if the combine effect are enabled for the starting affections, so for date answers nb with date starting affection effect
                if (coupleOwner.PassiveBonus.DateStartingAffectionEffects.HasEffectWithVillager(couplePartner.Id) || couplePartner.PassiveBonus.DateStartingAffectionEffects.HasEffectWithVillager(coupleOwner.Id))
                {
                    // When the couple also has a starting-affection effect, the cap is used only
                    // if combining is enabled; otherwise the default answer count stays.
                    if (DatingSpace.Instance.CombineDateTraitEffects)
                        answerNb = minAnswerNb;
                }
                else
                    answerNb = minAnswerNb;
            }

            return answerNb;
        }

        /// <summary>
        /// villagerId picks which table entry is rebuilt and should match the effect's scope: empty
        /// for general effects, the partner's id for partner-only ones, or the new effect is not
        /// reflected.
        /// </summary>
        public void AddEffect(DateDecreaseAnswersNbTraitEffect newEffect, string villagerId)
        {
            decreaseAnswersNbEffects.Add(newEffect);
            UpdateCurrentAnswersNb(villagerId);
        }

        /// <summary>
        /// Returns the lower of the general and partner caps, each falling back to the default;
        /// e.g. with a default of 4, an "Any" cap of 3 gives 3 and a cap of 6 gives 4.
        /// </summary>
        public int GetAnswersNbTowardVillager(string villagerId)
        {
            int nbAnswers = DatingSpace.Instance.DatingScenesPlayer.DefaultMaxAnswersNb;
            int specificVillagerNbAnswers = DatingSpace.Instance.DatingScenesPlayer.DefaultMaxAnswersNb;

            if (dicoVillagerEffect.ContainsKey(Constants.AnyVillager))
                nbAnswers = dicoVillagerEffect[Constants.AnyVillager];
            if (dicoVillagerEffect.ContainsKey(villagerId))
                specificVillagerNbAnswers = dicoVillagerEffect[villagerId];

            return nbAnswers >= specificVillagerNbAnswers ? specificVillagerNbAnswers : nbAnswers;
        }

        public bool HasEffectWithVillager(string villagerId)
        {
            return dicoVillagerEffect.ContainsKey(Constants.AnyVillager) || dicoVillagerEffect.ContainsKey(villagerId);
        }

        public void RemoveEffect(DateDecreaseAnswersNbTraitEffect effectToRemove, string villagerId)
        {
            // Removes only the first effect with the same MaximumAnswersNb in the same scope, not
            // necessarily the given instance; if none matches, the entry is still rebuilt.
            DateDecreaseAnswersNbTraitEffect effectCopy = decreaseAnswersNbEffects.Find(anEffect => anEffect.MaximumAnswersNb == effectToRemove.MaximumAnswersNb &&
                (villagerId == string.Empty ? !anEffect.OnlyAffectRelationshipPartner : anEffect.OtherVillagerId == villagerId));

            if (effectCopy != null)
                decreaseAnswersNbEffects.Remove(effectCopy);

            UpdateCurrentAnswersNb(villagerId);
        }

        /// <summary>
        /// Recomputes the lowest MaximumAnswersNb among effects in one scope and writes it to that
        /// scope's key, or deletes the key when none apply, leaving other keys untouched.
        /// </summary>
        protected void UpdateCurrentAnswersNb(string villagerId = "")
        {
            int newMaximumNbAnswers = -1;
            if (decreaseAnswersNbEffects.Count > 0)
            {
                for (int i = 0; i < decreaseAnswersNbEffects.Count; i++)
                {
                    DateDecreaseAnswersNbTraitEffect anEffect = decreaseAnswersNbEffects[i];

                    if (villagerId == string.Empty)
                    {
                        if (!anEffect.OnlyAffectRelationshipPartner && (newMaximumNbAnswers == -1 || newMaximumNbAnswers > anEffect.MaximumAnswersNb))
                            newMaximumNbAnswers = anEffect.MaximumAnswersNb;
                    }
                    else
                    {
                        if (anEffect.OnlyAffectRelationshipPartner && anEffect.OtherVillagerId == villagerId)
                        {
                            if (newMaximumNbAnswers == -1 || newMaximumNbAnswers > anEffect.MaximumAnswersNb)
                                newMaximumNbAnswers = anEffect.MaximumAnswersNb;
                        }
                    }
                }
            }

            string targetId = villagerId == string.Empty ? Constants.AnyVillager : villagerId;
            if (newMaximumNbAnswers == -1)
            {
                if (dicoVillagerEffect.ContainsKey(targetId))
                    dicoVillagerEffect.Remove(targetId);
            }
            else
            {
                if (dicoVillagerEffect.ContainsKey(targetId))
                    dicoVillagerEffect[targetId] = newMaximumNbAnswers;
                else
                    dicoVillagerEffect.Add(targetId, newMaximumNbAnswers);
            }
        }

        public void Reset()
        {
            dicoVillagerEffect.Clear();
            decreaseAnswersNbEffects.Clear();
        }
    }
}
