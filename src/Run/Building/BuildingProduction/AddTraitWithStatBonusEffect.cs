/*
 * Runs a building production effect that, when triggered with its conditions met and a worker in
 * the slot, gives each configured trait to a random set of living villagers who can take it. For
 * each entry, the number of villagers comes from that entry's amount with bonus, evaluated against
 * the worker slot. An optional villager profile narrows the candidates further. Init must run
 * before any trigger: it initializes every entry's amount and registers this instance on the
 * owning effect set. GetProductionEffectData exposes the same per-entry amounts for display, while
 * Serialize returns null and Deserialize does nothing, so no state is saved.
 */
using System.Collections.Generic;
using Framework.Save;
using Kingdom.Application;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Profiling;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.TraitSource;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingProduction
{
    [System.Serializable]
    public class AddTraitWithStatBonusEffect : BuildingProductionEffect, ISerializable, IProductionEffectDataContainer
    {
        public static class Constants
        {
            public const string Id = "AddTraitWithStatBonus";
        }

        /// <summary>
        /// One entry per trait to hand out, walked in order by both TriggerEffect and
        /// GetProductionEffectData. Init iterates it without a null check, so it must be assigned
        /// before Init runs.
        /// </summary>
        [SerializeField]
        private TraitAndVillagerAmountWithBonus[] traits;

        /// <summary>
        /// Optional. When it is set and reports a trait source, one source instance is created per
        /// trigger and passed along with every trait added during that trigger.
        /// </summary>
        [SerializeField]
        private TraitSourceTemplate traitsSourceTemplate;

        public TraitAndVillagerAmountWithBonus[] Traits => traits;

        public override string DescriptionLoca => string.Empty;

        public override string Id => Constants.Id;

        /// <summary>
        /// Has no precondition of its own; gating comes from the conditionsHaveBeenMet flag that
        /// TriggerEffect receives.
        /// </summary>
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
            foreach (TraitAndVillagerAmountWithBonus trait in traits) {
                trait.Init();
            }
            // Registers this instance on the owning effect set, so a later Init of another
            // instance of this effect overwrites the registration.
            BuildingProductionEffects.TraitAddition.TraitEffect = this;
        }

        public override void RefreshEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
        }

        public override void RemoveEffect(WorkerSlot oldWorkerSlot)
        {
        }

        public override void TriggerEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
            // An empty slot or unmet conditions make the trigger do nothing.
            if (workerSlot.Villager == null || !conditionsHaveBeenMet)
            {
                return;
            }
            int villagerAmount = 0;
            List<Villager.Villager> villagers = null;
            Villager.Trait.Trait[] traitToAdd;
            Villager.TraitSource.TraitSource traitSource = null;

            if (traitsSourceTemplate != null && traitsSourceTemplate.HasTraitSource)
            {
                traitSource = traitsSourceTemplate.GetTraitSourceInstance();
            }

            for (int traitIndex = 0; traitIndex < traits.Length; traitIndex++)
            {

                // The amount is computed separately for each entry from the worker slot, so it can
                // differ between entries and between workers.
                villagerAmount = traits[traitIndex].VillagerAmount.GetFinalAmount(workerSlot);
                // Without a profile, every living villager that can take the trait is a candidate.
                // With a profile, the villager must also have the profile's characteristic.
                if(traits[traitIndex].VillagerProfile == null)
                {
                    villagers = TownManager.Instance.VillagerOwner.LivingVillagers
                        .FindAll(villager => villager.TraitsOwner.CanAddTrait(traits[traitIndex].Trait));
                }
                else
                {
                    villagers = TownManager.Instance.VillagerOwner.LivingVillagers
                        .FindAll(villager => villager.TraitsOwner.CanAddTrait(traits[traitIndex].Trait) && traits[traitIndex].VillagerProfile.HasCharacteristic(villager));
                }
                // An entry with no candidates or a non-positive amount is logged and skipped, and
                // the remaining entries still run.
                if (villagers == null || villagers.Count == 0 || villagerAmount <= 0)
                {
                    TownManager.Instance.BuildingOwner.Log($"AddTraitWithStatBonusEffect failed to add the trait {traits[traitIndex].Trait.Id} because we can't find a targetable villager.", CLogLevel.LOG);
                    continue;
                }

                traitToAdd = new Villager.Trait.Trait[] { traits[traitIndex].Trait };

                // Shuffling and then taking the first N picks N distinct villagers at random. For
                // example, an amount of 3 with 2 candidates gives the trait to both, and an amount
                // of 1 with 5 candidates gives it to one random villager.
                villagers.Shuffle();
                for (int villagerIndex = 0; villagerIndex < Mathf.Min(villagerAmount, villagers.Count); villagerIndex++)
                {
                    TownManager.Instance.BuildingOwner.Log($"AddTraitWithStatBonusEffect succeeded to add the trait {traits[traitIndex].Trait.Id} to {villagers[villagerIndex].Id}.", CLogLevel.LOG);
                    villagers[villagerIndex].TraitsOwner.AddTraits(traitToAdd, false, false, false, true, traitSource);
                }
            }
        }
        
        /// <summary>
        /// Builds one display entry per trait, in the same order as traits; a null traits array
        /// yields an empty array. Without a worker slot, the amount is 0 and no skill is looked up.
        /// </summary>
        public ProductionEffectData[] GetProductionEffectData(WorkerSlot workerSlot, Building building, bool conditionsHaveBeenMet)
        {
            ProductionEffectData[] datas = new ProductionEffectData[traits?.Length ?? 0];
            // Declared outside the loop and filled per entry by GetSkill through its out
            // parameter, then copied into each entry's Skill.
            Kingdom.Run.Stat.Stat stat = null;
            for (var i = 0; i < datas.Length; i++)
            {
                if (workerSlot != null)
                {
                    traits?[i]?.VillagerAmount.GetSkill(workerSlot, out stat);
                }
                // When a slot is given, this is the same final amount that TriggerEffect uses.
                // BaseValue and Range come straight from the entry's amount settings.
                datas[i] = new TraitProductionEffectData(workerSlot != null ? (traits?[i]?.VillagerAmount.GetFinalAmount(workerSlot) ?? 0) : 0, traits?[i]?.Trait)
                {
                    BaseValue = traits?[i]?.VillagerAmount.BaseVillager ?? 0,
                    Range = traits?[i]?.VillagerAmount.SkillBonusRange ?? Vector2.zero,
                    Skill = stat
                };
            }

            return datas;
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
