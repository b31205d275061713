/*
 * Gives a trait to a random set of living villagers, sized by a base count adjusted by the
 * worker's skill bonus. TriggerEffect gets that count and gathers villagers who can take the trait
 * and, when a profile is set, also match it. It shuffles them and adds the trait to that many of
 * them, optionally tagged with a trait source built from a template. Init registers this effect
 * with the building's trait addition and initializes the amount data. GetProductionEffectData
 * exposes the same count for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Profiling;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.TraitSource;
using Framework.Save;
using Sirenix.Serialization;
using TPLib;
using TPLib.Localization;
using TPLib.Log;
using UnityEngine;


namespace Kingdom.Run.Building.BuildingProduction
{
    [Serializable]
    public class RandomAddTraitBuildingEffect : BuildingProductionEffect, IProductionEffectDataContainer, ISerializable
    {
        public static class Constants
        {
            public const string Id = "RandomAddTrait";
        }

        /// <summary>
        /// Receives the worker's villager, the one-trait array, and a one-element array holding how
        /// many villagers got the trait.
        /// </summary>
        public event Action<Villager.Villager, Villager.Trait.Trait[], int[]> OnTraitApplied = (_, _, _) => { };

        [SerializeField]
        private TraitAndVillagerAmountWithBonus traitAndVillagerAmountWithBonus;

        [SerializeField]
        private Villager.Trait.Trait traitToAdd;
        [SerializeField, SerializeReference]
        private Profiling villagerProfile;
        [SerializeField]
        private Stat.Stat statBonus;
        [SerializeField, Range(0, 100)]
        private int baseVillagerTargetedCount = 10;
        [SerializeField]
        private Vector2Int bonusVillagerCountRange = new(-3, 3);
        [SerializeField]
        private Application.Formula.Formula amountProducedFormula;
        [SerializeField]
        private TraitSourceTemplate traitSourceTemplate;
        
        public int BaseVillagerNb => traitAndVillagerAmountWithBonus.VillagerAmount.BaseVillager;
        /// <summary>
        /// The description shows the localized trait name taken from
        /// traitAndVillagerAmountWithBonus.
        /// </summary>
        public override string DescriptionLoca => Localizer.Format(DescriptionKey, Localizer.Get(traitAndVillagerAmountWithBonus.Trait.NameLocaKey));
        public override string Id => Constants.Id;
        /// <summary>
        /// Reads the trait from traitAndVillagerAmountWithBonus.
        /// </summary>
        public Villager.Trait.Trait TraitToAdd => traitAndVillagerAmountWithBonus.Trait;
        public TraitAndVillagerAmountWithBonus TraitAndVillagerAmountWithBonus => traitAndVillagerAmountWithBonus;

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
            BuildingProductionEffects.IllicitTraitAddition.TraitEffect = this;
            // The null-conditional skips initialization when no amount data is set.
            traitAndVillagerAmountWithBonus?.Init();
        }
        public override void RefreshEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
       }
        public override void RemoveEffect(WorkerSlot oldWorkerSlot)
        {
        }
        public override void TriggerEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
            // The count is 0 when the slot is empty or conditions failed, so the method logs and
            // exits at the check below.
            var nbOfVillagersTargeted = GetTargetedVillagersNb(workerSlot, conditionsHaveBeenMet);
            TPSingleton<TownManager>.Instance.BuildingOwner.Log($"RandomAddTraitBuildingEffect triggered by the slot {workerSlot.GetType().Name} in {workerSlot.Building.Id}, trying to add the trait {traitAndVillagerAmountWithBonus.Trait.Id} to {nbOfVillagersTargeted} villagers...");

            List<Villager.Villager> match = null;
            var traitArray = new[] { traitAndVillagerAmountWithBonus.Trait };

            // With no profile, any living villager that can take the trait qualifies; otherwise
            // the profile must match too.
            if (traitAndVillagerAmountWithBonus.VillagerProfile == null)
                match = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.FindAll(villager => villager.TraitsOwner.CanAddTrait(traitAndVillagerAmountWithBonus.Trait));
            else
            {
                match = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.FindAll(
                    villager => villager.TraitsOwner.CanAddTrait(traitAndVillagerAmountWithBonus.Trait) &&
                                traitAndVillagerAmountWithBonus.VillagerProfile.HasCharacteristic(villager));
            }

            // Nothing is added when no villager qualifies or the count isn't positive.
            if (match == null || match.Count == 0 || nbOfVillagersTargeted <= 0)
            {
                TPSingleton<TownManager>.Instance.BuildingOwner.Log("RandomAddTraitBuildingEffect failed to add the trait " + traitAndVillagerAmountWithBonus.Trait.Id + " because we can't find a targetable villager.");
                return;
            }

            Villager.TraitSource.TraitSource traitSource = null;
            // A trait source is built only when a template exists and has one; otherwise null is
            // passed to AddTraits.
            if (traitSourceTemplate != null && traitSourceTemplate.HasTraitSource)
            {
                traitSource = traitSourceTemplate.GetTraitSourceInstance();
            }

            // Shuffling and then taking the first entries picks a random subset. Example: a count
            // of 3 with 5 matches picks 3 random villagers, while a count of 10 with 5 matches
            // gives the trait to all 5.
            match.Shuffle();
            for (var i = 0; i < Mathf.Min(nbOfVillagersTargeted, match.Count); i++)
            {
                TPSingleton<TownManager>.Instance.BuildingOwner.Log("RandomAddTraitBuildingEffect succeed to add the trait " + traitAndVillagerAmountWithBonus.Trait.Id + " to " + match[i].Id + ".");
                match[i].TraitsOwner.AddTraits(traitArray, false, false, false, true, traitSource);
            }
            // Reports the number actually given, capped by the number of matches.
            OnTraitApplied?.Invoke(workerSlot?.Villager, traitArray, new[] {Mathf.Min(nbOfVillagersTargeted, match.Count)});
        }
        protected int GetTargetedVillagersNb(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
            // Returns 0 without a villager or when conditions failed; otherwise returns the amount
            // data's final amount for the slot.
            if (!conditionsHaveBeenMet || workerSlot.Villager == null)
                return 0;
            if (workerSlot.Villager != null)
            {
                return TraitAndVillagerAmountWithBonus.VillagerAmount.GetFinalAmount(workerSlot);
            }

            return 0;
        }
        public ProductionEffectData[] GetProductionEffectData(WorkerSlot workerSlot, Building building, bool conditionsHaveBeenMet)
        {
            Stat.Stat skill = null;
            // The skill is looked up only when a slot is given; otherwise Skill stays null.
            if (workerSlot != null)
                traitAndVillagerAmountWithBonus.VillagerAmount.GetSkill(workerSlot, out skill);
            // The shown value is 0 without a slot or villager. BaseValue and Range come from the
            // amount data either way.
            var villagerProductionEffectData = new TraitProductionEffectData(
                workerSlot != null && workerSlot.Villager != null ? traitAndVillagerAmountWithBonus.VillagerAmount.GetFinalAmount(workerSlot) : 0, traitAndVillagerAmountWithBonus.Trait)
            {
                BaseValue = traitAndVillagerAmountWithBonus.VillagerAmount.BaseVillager,
                Range = traitAndVillagerAmountWithBonus.VillagerAmount.SkillBonusRange,
                Skill = skill,
                TooltipComputationLinesInterpreter = traitAndVillagerAmountWithBonus.VillagerAmount.TooltipComputationLinesInterpreter
            };
            return new ProductionEffectData[] { villagerProductionEffectData };
        }

        public override void Deserialize(ISerializedData serializedData)
        {
        }
        public override ISerializedData Serialize()
        {
            return null;
        }
    }
}
