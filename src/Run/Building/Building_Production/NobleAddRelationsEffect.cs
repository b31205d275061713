/*
 * Runs a building production effect for a noble building that creates, grows or weakens social
 * relations between pairs of the building's attendees. On each trigger, a formula gives the total
 * number of relations. The workers' skill bonus decides how many of them are positive, and the
 * rest are negative. Eligible pairs are collected into two maps, one for positive and one for
 * negative, each keyed by one villager id with a list of partner ids. Each relation handed out
 * uses one random pair, which is then removed from both maps. Init must run first, and no state is
 * saved.
 */
using System.Collections.Generic;
using System.Linq;
using Framework;
using Framework.Save;
using Kingdom.Application.Formula;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.SocialRelation;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.TraitSource;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Building.Building_Production
{
    public class NobleAddRelationsEffect : BuildingProductionEffect, IProductionEffectDataContainer, ISerializable
    {
        public static class Constants
        {
            public const string Id = "NobleAddRelations";
        }

        /// <summary>
        /// Category handed out for the positive share; a new positive relation starts in this
        /// category, and an existing one in it grows.
        /// </summary>
        [SerializeField]
        private SocialRelationOwner.EnumCategory positiveRelationCategory = SocialRelationOwner.EnumCategory.Friendship;

        /// <summary>
        /// Category handed out for the negative share, mirroring the positive one. A pair whose
        /// relation is in some other category is never targeted.
        /// </summary>
        [SerializeField]
        private SocialRelationOwner.EnumCategory negativeRelationCategory = SocialRelationOwner.EnumCategory.Enmity;

        /// <summary>
        /// Evaluated against the worker slot by GetFinalAmount and rounded to give the total number
        /// of relations to distribute per trigger.
        /// </summary>
        [SerializeField]
        private Formula nbRelationToDistributeFormula;

        /// <summary>
        /// Lower end of the skill bonus range. The upper end is the total relation count, and the
        /// rounded bonus is the number of positive relations.
        /// </summary>
        [SerializeField]
        [Range(0, 20)]
        private float skillBonusRangeMin = 1;

        [SerializeField]
        private TooltipComputationLinesInterpreter tooltipComputationLinesInterpreter;

        /// <summary>
        /// Scratch slot reused inside TriggerEffect for the relation being examined; its value has
        /// no meaning between calls.
        /// </summary>
        private Relation existingRelation;

        /// <summary>
        /// Refilled from the noble building's attendees at every trigger; pairs are formed only
        /// among these villagers.
        /// </summary>
        private List<Villager.Villager> villagersToTarget;

        /// <summary>
        /// Rebuilt at every trigger. The key is the id of the lower-index villager of a pair, and
        /// the list holds that villager's eligible partners, so each unordered pair appears at most
        /// once per map.
        /// </summary>
        private Dictionary<string, List<string>> positivePotentialRelations = new Dictionary<string, List<string>>();
        private Dictionary<string, List<string>> negativePotentialRelations = new Dictionary<string, List<string>>();

        public override string DescriptionLoca => string.Empty;

        public override string Id => Constants.Id;

        /// <summary>
        /// Null when the effect set is missing or the owning building is not a NobleBuilding;
        /// TriggerEffect then logs an error and stops.
        /// </summary>
        private NobleBuilding NobleBuilding => BuildingProductionEffects?.BuildingEffects.Building as NobleBuilding;

        public TooltipComputationLinesInterpreter TooltipComputationLinesInterpreter => tooltipComputationLinesInterpreter;

        public override bool CanTriggerEffect()
        {
            return true;
        }

        public override void EnableEffect()
        {
        }

        public override ImportanceString[] GetTooltipComputationLocaLine(WorkerSlot workerSlot)
        {
            return null;
        }

        public override void Init()
        {
            // Registers this instance on the owning effect set, so the last instance to run Init
            // is the registered one.
            BuildingProductionEffects.AddRelation.RelationsEffect = this;
            // The formula must be initialized before GetFinalAmount reads its expression.
            nbRelationToDistributeFormula.Init();
        }

        public override void RefreshEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
        }

        public override void RemoveEffect(WorkerSlot oldWorkerSlot)
        {
        }

        public override void TriggerEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
            if (NobleBuilding == null)
            {
                TownManager.Instance.BuildingOwner.LogError(BuildingProductionEffects.BuildingEffects.Building.Id + " Tried to trigger a NobleAddRelationsEffect not linked to a NobleBuilding.", CLogLevel.INFO, true, true);
                return;
            }

            // Total relations for this trigger, covering both the positive and negative shares.
            int nbRelationToDistribute = GetFinalAmount(workerSlot);

            // A total of zero or less only logs a warning, so no pair maps are built.
            if (nbRelationToDistribute <= 0)
            {
                TownManager.Instance.BuildingOwner.LogWarning(BuildingProductionEffects.BuildingEffects.Building.Id + " Tried to trigger a NobleAddRelationsEffect but there is 0 relations to distribute.", CLogLevel.INFO);
                return;
            }

            // Positive count: the building profile's skill bonus for its current workers, given
            // the range from skillBonusRangeMin to the total, rounded to an int. For example, a
            // total of 5 and a bonus of 3.4 give 3 positive relations and 2 negative ones.
            int skillBonusRelationCount = Mathf.RoundToInt(workerSlot.Building.BuildingProfile.GetSkillBonus(workerSlot.Building.GetWorkers(), new Vector2(skillBonusRangeMin, nbRelationToDistribute)));

            villagersToTarget = NobleBuilding.GetAttendees();

            TownManager.Instance.BuildingOwner.Log($"{workerSlot.Building.Id} triggered NobleAddRelationsEffect and try to produce {skillBonusRelationCount} positive relations and {nbRelationToDistribute - skillBonusRelationCount} negative relations.", CLogLevel.INFO);

            // Clearing is needed because both maps are fields and would otherwise keep pairs from
            // an earlier trigger.
            positivePotentialRelations.Clear();
            negativePotentialRelations.Clear();

            // Visits each unordered attendee pair once, with i below j. With fewer than two
            // attendees no pair is added, and the distribution loop below only logs warnings.
            for (int i = 0; i < villagersToTarget.Count - 1; i++)
            {
                for (int j = i + 1; j < villagersToTarget.Count; j++)
                {
                    existingRelation = villagersToTarget[i].SocialRelations.GetRelationWith(villagersToTarget[j], SocialRelationOwner.EnumCategory.None);
                    // Pairs related in any category other than the two configured ones are left
                    // out of both maps.
                    if (existingRelation == null ||
                        existingRelation.Category == positiveRelationCategory ||
                        existingRelation.Category == negativeRelationCategory)
                    {
                        // A pair can take a positive pick when it has no relation, when its
                        // relation is negative (the pick will then weaken it), or when its
                        // relation is positive but below that category's maximum level.
                        if (existingRelation == null ||
                            existingRelation.Category == negativeRelationCategory ||
                            (existingRelation.Category == positiveRelationCategory &&
                             existingRelation.Level < TownManager.Instance.SocialRelationOwner.GetMaxLevelForCategory(positiveRelationCategory)))
                        {
                            AddPositivePotentialRelation(villagersToTarget[i].Id, villagersToTarget[j].Id);
                        }

                        // A pair can take a negative pick under the mirror conditions: no
                        // relation, a positive relation to weaken, or a negative relation below
                        // the maximum level. A pair with no relation therefore lands in both maps.
                        if (existingRelation == null ||
                            existingRelation.Category == positiveRelationCategory ||
                            (existingRelation.Category == negativeRelationCategory &&
                             existingRelation.Level < TownManager.Instance.SocialRelationOwner.GetMaxLevelForCategory(negativeRelationCategory)))
                        {
                            AddNegativePotentialRelation(villagersToTarget[i].Id, villagersToTarget[j].Id);
                        }
                    }
                }
            }

            // Indices below skillBonusRelationCount hand out positive relations, and the remaining
            // indices hand out negative ones.
            for (int i = 0; i < nbRelationToDistribute; i++)
            {
                string firstVillagerId;
                bool shouldDistributePositiveRelations = i < skillBonusRelationCount;
                Dictionary<string, List<string>> currentPotentialRelations = shouldDistributePositiveRelations ? positivePotentialRelations : negativePotentialRelations;

                // When positive pairs run out, the counter jumps to the last positive index, so
                // the loop carries on with the negative share instead of stopping. For example,
                // with 5 total and 3 positive, running out at i = 1 sets i to 2, and the next pass
                // is i = 3, a negative relation.
                if (shouldDistributePositiveRelations && currentPotentialRelations.Count == 0)
                {
                    TownManager.Instance.BuildingOwner.LogWarning($"{BuildingProductionEffects.BuildingEffects.Building.Id} NobleAddRelationsEffect failed to give {skillBonusRelationCount - i} positive relations.", CLogLevel.INFO);
                    i = skillBonusRelationCount - 1;
                    continue;
                }
                // Running out of negative pairs ends the loop, because only negative relations
                // remain from this point on.
                if (!shouldDistributePositiveRelations && currentPotentialRelations.Count == 0)
                {
                    TownManager.Instance.BuildingOwner.LogWarning($"{BuildingProductionEffects.BuildingEffects.Building.Id} NobleAddRelationsEffect failed to give {nbRelationToDistribute - i} negative relations.", CLogLevel.INFO);
                    break;
                }

                // A random key gives the first villager, and a random entry from that key's
                // partner list gives the second. Both are found again among the attendees by id,
                // and firstVillagerId is reused to hold the second id.
                firstVillagerId = currentPotentialRelations.Keys.RandomKey();
                Villager.Villager firstVillager = villagersToTarget.Find(villager => villager.Id == firstVillagerId);
                firstVillagerId = currentPotentialRelations[firstVillager.Id].RandomKey();
                Villager.Villager secondVillager = villagersToTarget.Find(villager => villager.Id == firstVillagerId);

                TownManager.Instance.BuildingOwner.Log($"{workerSlot.Building.Id} NobleAddRelationsEffect is trying to give a {(shouldDistributePositiveRelations ? "positive" : "negative")} relation between {firstVillager} and {secondVillager}.", CLogLevel.INFO);

                // Read again here because earlier iterations of this loop can have changed
                // relations since the maps were built.
                existingRelation = firstVillager.SocialRelations.GetRelationWith(secondVillager, SocialRelationOwner.EnumCategory.None);

                // Without a relation, each side gets a new relation of the handed-out category,
                // and the new relation's current trait is recorded in the journal for this
                // building.
                if (existingRelation == null)
                {
                    firstVillager.SocialRelations.NewRelation(
                        secondVillager,
                        shouldDistributePositiveRelations ? positiveRelationCategory : negativeRelationCategory);
                    secondVillager.SocialRelations.NewRelation(
                        firstVillager,
                        shouldDistributePositiveRelations ? positiveRelationCategory : negativeRelationCategory);

                    TownManager.Instance.SocialRelationOwner.AddRelationToJournalFromBuilding(
                        firstVillager,
                        secondVillager,
                        firstVillager.SocialRelations.GetRelationWith(secondVillager, SocialRelationOwner.EnumCategory.None).GetCurrentTrait(),
                        workerSlot.Building
                    );

                    TownManager.Instance.BuildingOwner.Log($"{workerSlot.Building.Id} NobleAddRelationsEffect created a {(shouldDistributePositiveRelations ? positiveRelationCategory.ToString() : negativeRelationCategory.ToString())} relation between {firstVillager} and {secondVillager}.", CLogLevel.INFO);
                }
                else if ((shouldDistributePositiveRelations && existingRelation.Category == positiveRelationCategory) ||
                         (!shouldDistributePositiveRelations && existingRelation.Category == negativeRelationCategory))
                {
                    // A relation in the same category as the one handed out grows on both sides,
                    // and its new current trait is journaled.
                    firstVillager.SocialRelations.GrowRelation(secondVillager);
                    secondVillager.SocialRelations.GrowRelation(firstVillager);

                    TownManager.Instance.SocialRelationOwner.AddRelationToJournalFromBuilding(
                        firstVillager,
                        secondVillager,
                        existingRelation.GetCurrentTrait(),
                        workerSlot.Building
                    );

                    TownManager.Instance.BuildingOwner.Log($"{workerSlot.Building.Id} NobleAddRelationsEffect increased the existing relation {existingRelation.Category.ToString()} between {firstVillager} and {secondVillager}.", CLogLevel.INFO);
                }
                else
                {
                    // A relation in the opposite category is decreased on both sides instead. If
                    // the relation no longer exists afterwards, its removal is journaled using the
                    // old category's level-1 trait.
                    firstVillager.SocialRelations.DecreaseRelation(secondVillager);
                    secondVillager.SocialRelations.DecreaseRelation(firstVillager);

                    // A null result here means the decrease removed the relation altogether.
                    Relation newRelation = firstVillager.SocialRelations.GetRelationWith(secondVillager, SocialRelationOwner.EnumCategory.None);
                    if (newRelation != null)
                    {
                        TownManager.Instance.SocialRelationOwner.AddRelationToJournalFromBuilding(
                            firstVillager,
                            secondVillager,
                            newRelation.GetCurrentTrait(),
                            workerSlot.Building
                        );
                    }
                    else
                    {
                        TownManager.Instance.SocialRelationOwner.RemoveRelationToJournalFromBuilding(
                            firstVillager,
                            secondVillager,
                            TownManager.Instance.SocialRelationOwner.GetRelationTraitForCategory(existingRelation.Category, 1),
                            workerSlot.Building
                        );
                    }

                    TownManager.Instance.BuildingOwner.Log($"{workerSlot.Building.Id} NobleAddRelationsEffect decreased the existing relation {existingRelation.Category.ToString()} between {firstVillager} and {secondVillager}.", CLogLevel.INFO);
                }

                // The used pair is dropped from both maps, so it cannot be picked again during
                // this trigger, whichever share it came from.
                RemovePotentialRelation(positivePotentialRelations, firstVillager.Id, secondVillager.Id);
                RemovePotentialRelation(negativePotentialRelations, firstVillager.Id, secondVillager.Id);
            }
        }

        /// <summary>
        /// Returns a single display entry. Without a slot or a villager in it, the amount is 0. The
        /// final amount serves both as the base value and as the upper end of the range.
        /// </summary>
        public ProductionEffectData[] GetProductionEffectData(WorkerSlot workerSlot, Building building, bool conditionsHaveBeenMet)
        {
            int finalValue = workerSlot != null && workerSlot.Villager != null
                ? GetFinalAmount(workerSlot)
                : 0;

            return new ProductionEffectData[]
            {
                new RelationProductionEffectData(finalValue)
                {
                    // Skill is the slot villager's stat matching the building's primary skill, or
                    // null when there is no slot or villager.
                    BaseValue = finalValue,
                    Range = new Vector2(skillBonusRangeMin, finalValue),
                    Skill = workerSlot?.Villager?.StatsOwner.GetStatById(
                        workerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id),
                    TooltipComputationLinesInterpreter = TooltipComputationLinesInterpreter
                }
            };
        }

        /// <summary>
        /// Feeds the worker slot's building data into the formula expression, then rounds the
        /// expression's value to the nearest int. For example, a value of 2.6 gives 3.
        /// </summary>
        private int GetFinalAmount(WorkerSlot workerSlot)
        {
            FormulaManager.FindBuildingDatas(nbRelationToDistributeFormula.Expression, workerSlot);
            return Mathf.RoundToInt((float)nbRelationToDistributeFormula.Expression.Value);
        }

        /// <summary>
        /// Removes one partner id from under a key, and drops the key when that id was its last
        /// partner, so an empty list never reaches RandomKey. A missing key or partner makes the
        /// call do nothing.
        /// </summary>
        private static void RemovePotentialRelation(IDictionary<string, List<string>> potentialRelations, string firstVillagerId, string secondVillagerId)
        {
            if (!potentialRelations.ContainsKey(firstVillagerId) || !potentialRelations[firstVillagerId].Contains(secondVillagerId))
            {
                return;
            }

            if (potentialRelations[firstVillagerId].Count > 1)
            {
                potentialRelations[firstVillagerId].Remove(secondVillagerId);
            }
            else
            {
                potentialRelations.Remove(firstVillagerId);
            }
        }

        /// <summary>
        /// Groups the partner id under the first id, creating the list on first use.
        /// </summary>
        private void AddNegativePotentialRelation(string firstVillagerId, string secondVillagerId)
        {
            if (!negativePotentialRelations.ContainsKey(firstVillagerId))
            {
                negativePotentialRelations.Add(firstVillagerId, new List<string>());
            }

            negativePotentialRelations[firstVillagerId].Add(secondVillagerId);
        }

        /// <summary>
        /// Same as the negative variant, but fills the positive map.
        /// </summary>
        private void AddPositivePotentialRelation(string firstVillagerId, string secondVillagerId)
        {
            if (!positivePotentialRelations.ContainsKey(firstVillagerId))
            {
                positivePotentialRelations.Add(firstVillagerId, new List<string>());
            }

            positivePotentialRelations[firstVillagerId].Add(secondVillagerId);
        }

        /// <summary>
        /// Does nothing and Serialize returns null, so distributed relations are not stored by this
        /// effect.
        /// </summary>
        public override void Deserialize(ISerializedData serializedData)
        {
        }

        public override ISerializedData Serialize()
        {
            return null;
        }
    }
}
