/*
 * Turns the worker slots of a building into deductions from one or more town services. Each
 * ServiceAmountWithBonus entry evaluates its formula for a slot and passes the negated amount to
 * TownManager.Instance.ServicesOwner.ChangeServiceValue. It also records, per slot, what it
 * applied, so a later trigger can swap the old amount for the new one and RemoveEffect can hand it
 * back. The outer effect forwards Init, TriggerEffect and RemoveEffect to every entry, but the
 * single-value queries and the stat and service keys read only the first entry. Init must run
 * before any trigger, because it sets the back-reference used to raise OnServiceChanged, prepares
 * the formula and computes the modified bonus range.
 */
#nullable enable
namespace Kingdom.Run.Building.BuildingProduction
{
    using System;
    using System.Collections.Generic;
    using Framework.Save;
    using Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
    using TPLib.Localization;
    using Service;
    using Stat;
    using Town;
    using UnityEngine;
    using Application.Formula;
    using BuildingPopup.Tooltip;
    using Application.RunSettings;
    using EffectData;

    /// <summary>
    /// Business logique linked to the "AffectService" building production effect.
    /// </summary>
    [System.Serializable]
    public class AffectServiceBuildingEffect : AlterServiceBuildingEffect
    {
        /// <summary>
        /// Settings and runtime record for one affected service. The serialized fields describe how
        /// much the service is affected, and the non-serialized dictionary stores, per worker slot,
        /// the amount currently applied to that service.
        /// </summary>
        [System.Serializable]
        public class ServiceAmountWithBonus
        {
            // Propriétés publiques
            public Dictionary<WorkerSlot, int> CurrentAmounts => currentAmounts;

            public Kingdom.Run.Service.Service ServiceAffected => serviceAffected;

            /// <summary>
            /// Recomputed on every read. With a difficulty modifier, the base amount goes through
            /// the global formula chosen by GetGlobalDifficultyModifierFormula and is rounded;
            /// without one, the serialized value is returned unchanged.
            /// </summary>
            public int BaseServiceAmountWithModifier
            {
                get
                {
                    if (baseServiceDifficultyModifier != null)
                        return Mathf.RoundToInt(baseServiceDifficultyModifier.GetModifiedValue(baseServiceAmount, GetGlobalDifficultyModifierFormula(baseServiceDifficultyModifier.DontApplyGlobalDifficultyModifier)));
                    return baseServiceAmount;
                }
            }

            /// <summary>
            /// Only meaningful after Init, which copies bonusServiceAmountRange into it and then
            /// rescales each bound through bonusServiceDifficultyModifier when one is set. It is
            /// passed to the formula's skill lookup and to GetSkillBonus.
            /// </summary>
            public Vector2Int BonusServiceAmountRangeWithModifier { get; private set; }

            public Kingdom.Run.Stat.Stat StatBonus => statBonus;

            public TooltipComputationLinesInterpreter TooltipComputationLinesInterpreter => tooltipComputationLinesInterpreter;

            // Variables sérialisées de la classe
            [SerializeField] private Kingdom.Run.Service.Service serviceAffected = default!;

            [SerializeField] private int baseServiceAmount = 0;

            [SerializeField, Tooltip("Global modifier is located in Service scriptable object")] private RunGlobalOrLocalDifficultyModifier baseServiceDifficultyModifier = default!;

            /// <summary>
            /// Init rescales the x and y components independently, and the result is exposed
            /// through BonusServiceAmountRangeWithModifier.
            /// </summary>
            [SerializeField] private Vector2Int bonusServiceAmountRange = new Vector2Int(-3, 3);

            /// <summary>
            /// When null, GetFinalServiceAmount never evaluates the formula, so a staffed slot with
            /// met conditions yields 0.
            /// </summary>
            [SerializeField] private Kingdom.Run.Stat.Stat statBonus = default!;

            [SerializeField, Tooltip("Global modifier is located in Service scriptable object")] private RunGlobalOrLocalDifficultyModifier bonusServiceDifficultyModifier = default!;

            /// <summary>
            /// GetFinalServiceAmount fills this formula's parameters for the slot before evaluating
            /// it. GetSkill reads its parameter names to decide which bonuses to sum.
            /// </summary>
            [SerializeField] private Kingdom.Application.Formula.Formula amountProducedFormula = default!;

            [SerializeField] private TooltipComputationLinesInterpreter tooltipComputationLinesInterpreter = default!;

            // Variables non sérialisées de la classe
            private Dictionary<WorkerSlot, int> currentAmounts = new Dictionary<WorkerSlot, int>();

            /// <summary>
            /// Owning effect, set in Init. TriggerEffect raises OnServiceChanged through this
            /// reference, so it must be set before the first trigger.
            /// </summary>
            [NonSerialized] private AffectServiceBuildingEffect affectServiceBuildingEffect = default!;

            // Méthodes publiques
            public int GetFinalServiceAmount(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
            {
                // Unmet conditions or an empty slot give 0, except on an illegal slot, which still
                // reports the modified base amount. A staffed slot with met conditions and a stat
                // bonus evaluates the formula. Anything else gives 0.
                bool IsIllegalSlot = workerSlot is BuildingIllegal.BuildingIllegalSlot;
                if (!conditionsHaveBeenMet || workerSlot.Villager == null)
                {
                    if (!IsIllegalSlot)
                        return 0;
                    return this.BaseServiceAmountWithModifier;
                }

                // The Find calls all fill parameters of the same expression for this slot: the
                // skill bonus within the modified range, building and upgrade data, the villager's
                // stats and the modified base amount. All of them must run before Value is read.
                if (statBonus != null && workerSlot.Villager != null)
                {
                    //Efficiency skill bonus will be computed in confrontation to other values. (Range)
                    FormulaManager.FindBuildingSkillBonus(this.amountProducedFormula.Expression, workerSlot, this.BonusServiceAmountRangeWithModifier);
                    FormulaManager.FindBuildingDatas(this.amountProducedFormula.Expression, workerSlot);
                    FormulaManager.FindBuildingUpgradeDatas(this.amountProducedFormula.Expression, workerSlot);
                    FormulaManager.FindStats(this.amountProducedFormula.Expression, workerSlot.Villager?.StatsOwner);
                    FormulaManager.FindBuildingBaseProduction(this.amountProducedFormula.Expression, this.BaseServiceAmountWithModifier);

                    // Mathf.RoundToInt sends halves to the even integer, so a formula value of 2.5
                    // gives 2 and 3.5 gives 4.
                    int value = Mathf.RoundToInt((float)this.amountProducedFormula.Expression.Value);
                    return value;
                }

                return 0;
            }

            /// <summary>
            /// Sums the bonuses named by the formula's parameters. BaseTime is added even when the
            /// slot has no villager, while MoraleBonus and Skill1Bonus are added only for a staffed
            /// slot. skillStat ends as the stat of whichever of those two parameters matched last
            /// in enumeration order, or null if neither appears.
            /// </summary>
            public virtual float GetSkill(WorkerSlot workerSlot, out Kingdom.Run.Stat.Stat? skillStat)
            {
                float value = 0;

                skillStat = null;
                foreach (string parameter in this.amountProducedFormula.Expression.Parameters.Keys)
                {
                    if (parameter == "BaseTime")
                    {
                        value += workerSlot.Building.BuildingEffects.ProductionsEffects.BaseTime;
                    }

                    if(workerSlot.Villager != null)
                    {
                        if (parameter == "MoraleBonus")
                        {
                            value += workerSlot.Building.BuildingProfile.GetMoraleBonus(workerSlot.Villager);
                            skillStat = workerSlot.Villager != null ? workerSlot.Villager.StatsOwner.GetStatById(TownManager.MoraleStat.Id) : null;
                        }
                        else if (parameter == "Skill1Bonus")
                        {
                            value += workerSlot.Building.BuildingProfile.GetSkillBonus(workerSlot.Villager, this.BonusServiceAmountRangeWithModifier);
                            skillStat = workerSlot.Villager != null && workerSlot.Building.BuildingProfile.BuildingPrimarySkill != null ? workerSlot.Villager.StatsOwner.GetStatById(workerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id) : null;
                        }
                    }
                }
                return value;
            }

            public string GetLocalisedDescription(string key)
            {
                // Fills the localized pattern with, in order, the service's localized name, the
                // modified base amount, and the stat's stylized name (an empty string when there
                // is no stat bonus).
                return Localizer.Format(key, Localizer.Get(serviceAffected.NameLocaKey), BaseServiceAmountWithModifier, statBonus != null ? statBonus.StylizedLocalizedName : string.Empty);
            }

            /// <summary>
            /// Replaces the per-slot record, so amounts applied before a second Init are no longer
            /// known to RemoveEffect or TriggerEffect.
            /// </summary>
            public void Init(AffectServiceBuildingEffect effect)
            {
                affectServiceBuildingEffect = effect;
                currentAmounts = new Dictionary<WorkerSlot, int>();
                amountProducedFormula.Init();
                // Starts from the serialized range, which stays as it is when no bonus modifier is
                // set.
                this.BonusServiceAmountRangeWithModifier = this.bonusServiceAmountRange;
                if (bonusServiceDifficultyModifier != null)
                {
                    RunDifficultyModifierFormula difficultyModifier = this.GetGlobalDifficultyModifierFormula(bonusServiceDifficultyModifier.DontApplyGlobalDifficultyModifier);
                    // Both bounds go through the same global formula, each rounded to the nearest
                    // integer with halves going to even.
                    this.BonusServiceAmountRangeWithModifier = new Vector2Int(Mathf.RoundToInt(bonusServiceDifficultyModifier.GetModifiedValue(bonusServiceAmountRange.x, difficultyModifier)), Mathf.RoundToInt(bonusServiceDifficultyModifier.GetModifiedValue(bonusServiceAmountRange.y, difficultyModifier)));
                }
            }

            /// <summary>
            /// Gives back this slot's contribution by passing the recorded amount with the sign
            /// opposite to what TriggerEffect applied, then forgets the slot. A slot that was never
            /// triggered is ignored.
            /// </summary>
            public void RemoveEffect(WorkerSlot oldWorkerSlot)
            {
                if (currentAmounts.ContainsKey(oldWorkerSlot))
                {
                    TownManager.Instance.ServicesOwner.ChangeServiceValue(serviceAffected.Id, currentAmounts[oldWorkerSlot], oldWorkerSlot.Building.NameLocaKey, oldWorkerSlot.UniqueId.Suffix.ToString());
                    currentAmounts.Remove(oldWorkerSlot);
                }
            }

            public void TriggerEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
            {
                // The amount is computed first, but nothing is applied or logged unless the slot
                // is still among the BuildingSlots of the building looked up by its id.
                int amount = GetFinalServiceAmount(workerSlot, conditionsHaveBeenMet);

                if (Array.IndexOf(TownManager.Instance.BuildingOwner.GetBuildingById(workerSlot.Building.Id).BuildingSlots, workerSlot) == -1)
                    return;

                // First trigger for this slot: apply the negated amount, record the positive
                // amount, and notify listeners with the negated value.
                if (!currentAmounts.ContainsKey(workerSlot))
                {
                    TownManager.Instance.ServicesOwner.ChangeServiceValue(serviceAffected.Id, -amount, workerSlot.Building.NameLocaKey, workerSlot.UniqueId.Suffix.ToString());
                    currentAmounts.Add(workerSlot, amount);
                    affectServiceBuildingEffect.TriggerOnServiceChanged(workerSlot, serviceAffected, -amount);

                }
                else if (amount != currentAmounts[workerSlot])
                {
                    // A changed amount is swapped: the recorded amount is given back, then the new
                    // one is taken. With 4 recorded and 6 now, the service gets +4 then -6, a net
                    // -2. Listeners receive -6, the full new amount, not the difference.
                    TownManager.Instance.ServicesOwner.ChangeServiceValue(serviceAffected.Id, currentAmounts[workerSlot], workerSlot.Building.NameLocaKey, workerSlot.UniqueId.Suffix.ToString());
                    TownManager.Instance.ServicesOwner.ChangeServiceValue(serviceAffected.Id, -amount, workerSlot.Building.NameLocaKey, workerSlot.UniqueId.Suffix.ToString());
                    currentAmounts[workerSlot] = amount;
                    affectServiceBuildingEffect.TriggerOnServiceChanged(workerSlot, serviceAffected, -amount);
                }

                // Runs on every trigger that passes the membership check, including ones where the
                // amount was unchanged and nothing was applied. The log can read currentAmounts
                // because every such path leaves an entry for the slot.
                TownManager.Instance.ServicesOwner.GetServiceById(serviceAffected.Id).TriggerRefreshTooltip();
                TownManager.Instance.BuildingOwner.Log($"The slot {workerSlot.GetType().Name} triggered AffectServiceBuildingEffect in {workerSlot.Building.Id} the {serviceAffected.Id} service amout of this slot is now {currentAmounts[workerSlot]}.");
            }

            // Méthodes privées
            private RunDifficultyModifierFormula GetGlobalDifficultyModifierFormula(bool dontApplyGlobalModifier)
            {
                RunDifficultyModifier? runDifficultyModifier;
                // A positive base amount selects the service's consumption modifier, and zero or
                // negative selects production. Init also uses this method, so the base amount's
                // sign decides the formula for the bonus range as well.
                if (this.baseServiceAmount > 0)
                    runDifficultyModifier = serviceAffected.ConsumptionDifficultyModifier;
                else
                    runDifficultyModifier = serviceAffected.ProductionDifficultyModifier;
                // Null is returned when the caller opts out of the global modifier, the service
                // has no modifier of that kind, or the modifier is inactive.
                if (!dontApplyGlobalModifier && runDifficultyModifier != null && runDifficultyModifier.HasActiveModifier)
                    return runDifficultyModifier.GetDifficultyModifierFormula();

                return null;
            }
        }

        public class AffectServiceEffectSerialized : BuildingProdEffectSerialized { }

        public static class Constants
        {
            public const string Id = "AffectService";
        }

        // Variables sérialisées de la classe
        [SerializeField] private ServiceAmountWithBonus[] servicesAffected = default!;

        // Propriétés publiques
        public ServiceAmountWithBonus[] ServicesAffected => servicesAffected;

        public override string DescriptionLoca
        {
            get
            {
                string rawDescription = string.Empty;

                for (int i = 0; i < servicesAffected.Length; i++)
                {
                    // One localized line per entry, separated by newlines with none before the
                    // first; with no entries the description is empty.
                    rawDescription += (i > 0? "\n" : string.Empty) + servicesAffected[i].GetLocalisedDescription(DescriptionKey);
                }

                return rawDescription;
            }
        }

        public override string Id => Constants.Id;

        public override string StatBonusId
        {
            get
            {
                if (!HasATargetedService)
                    return null;
                
                // Only the first entry's stat is reported. The result is null when there are no
                // entries or that entry has no stat bonus.
                return ServicesAffected[0].StatBonus != null ? ServicesAffected[0].StatBonus.Id : null;
            }
        }

        public override bool HasATargetedService => ServicesAffected != null && ServicesAffected.Length > 0;

        public override string TargetedServiceKey
        {
            get
            {
                if (!HasATargetedService)
                    return null;
                
                // Like StatBonusId, this looks only at the first entry.
                return ServicesAffected[0].ServiceAffected.NameLocaKey;
            }
        }

        // Méthodes publiques
        public override bool CanTriggerEffect() => true;

        public override void EnableEffect()
        {
            for (var i = 0; i < servicesAffected.Length; i++)
            {
                TownManager.Instance.ServicesOwner.Log($"Try to active the service : {servicesAffected[i].ServiceAffected.Id}");
                // Activates every affected service in the town's service owner.
                TownManager.Instance.ServicesOwner.GetServiceById(servicesAffected[i].ServiceAffected.Id).SetActivated(true);
            }
        }

        /// <summary>
        /// Left empty, so applied amounts change only through TriggerEffect and RemoveEffect.
        /// </summary>
        public override void RefreshEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
        }

        public override void RemoveEffect(WorkerSlot oldWorkerSlot)
        {
            for (int i = 0; i < servicesAffected.Length; ++i)
                servicesAffected[i].RemoveEffect(oldWorkerSlot);
        }

        public override void TriggerEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
            for (int i = 0; i < servicesAffected.Length; ++i)
                servicesAffected[i].TriggerEffect(workerSlot, conditionsHaveBeenMet);
        }

        public override void Init()
        {
            for (int i = 0; i < servicesAffected.Length; i++)
                servicesAffected[i].Init(this);

            // Once every entry has its back-reference, this effect registers itself as the service
            // effect of ServiceModification.
            this.BuildingProductionEffects.ServiceModification.ServiceEffect = this;
        }

        public override int GetFinalServiceAmount(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
            if (!HasATargetedService)
                return 0;

            // Only the first entry's amount, or 0 when there is none; GetValues gives one amount
            // per entry.
            return ServicesAffected[0].GetFinalServiceAmount(workerSlot, conditionsHaveBeenMet);
        }

        public override int GetFinalServiceAmountToDisplay(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
            return GetFinalServiceAmount(workerSlot, conditionsHaveBeenMet);
        }

        public override Kingdom.Run.Service.Service?[] GetTargetedServices()
        {
            // Returns null rather than an empty array when there are no entries. Otherwise the
            // services are in the same order as ServicesAffected, which GetValues and
            // GetProductionEffectData rely on to match indexes.
            if (ServicesAffected.Length == 0)
                return null;

            Kingdom.Run.Service.Service[] services = new Kingdom.Run.Service.Service[ServicesAffected.Length];
            for (int i = 0; i < ServicesAffected.Length; i++)
            {
                services[i] = ServicesAffected[i].ServiceAffected;
            }

            return services;
        }

        public override int[] GetValues(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
            // The ?? 0 turns the null result for no entries into an empty array.
            int[] values = new int[this.GetTargetedServices()?.Length ?? 0];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = this.ServicesAffected[i].GetFinalServiceAmount(workerSlot, conditionsHaveBeenMet);
            }

            return values;
        }

        public override Kingdom.Run.Service.Service?[] GetServices(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
            return GetTargetedServices();
        }

        public override ProductionEffectData?[] GetProductionEffectData(WorkerSlot workerSlot, Building building, bool conditionsHaveBeenMet)
        {
            ProductionEffectData?[] productionEffectDatas = new ProductionEffectData?[this.GetTargetedServices()?.Length ?? 0];
            Kingdom.Run.Service.Service?[] services = this.GetTargetedServices();
            for (int i = 0; i < productionEffectDatas.Length; i++)
            {
                Kingdom.Run.Stat.Stat? statSkill = null;
                // Without a slot, no skill stat is looked up and the amount below is 0. Only
                // GetSkill's out stat is kept; its returned sum is discarded.
                if(workerSlot != null)
                    this.ServicesAffected[i].GetSkill(workerSlot, out statSkill);
                // BaseValue and Range carry the difficulty-modified values, so the display matches
                // what GetFinalServiceAmount uses.
                productionEffectDatas[i] = new ServiceProductionEffectData(workerSlot != null ? this.ServicesAffected[i].GetFinalServiceAmount(workerSlot, conditionsHaveBeenMet) : 0, services[i])
                {
                    BaseValue = this.ServicesAffected[i].BaseServiceAmountWithModifier,
                    Range = this.ServicesAffected[i].BonusServiceAmountRangeWithModifier,
                    Skill = statSkill,
                    TooltipComputationLinesInterpreter = this.ServicesAffected[i].TooltipComputationLinesInterpreter,
                };
            }

            return productionEffectDatas;
        }

        public override ImportanceString[]? GetTooltipComputationLocaLine(WorkerSlot workerSlot)
        {
            return null;
        }

        public override void Deserialize(ISerializedData serializedData)
        {
        }

        public override ISerializedData Serialize()
        {
            // No per-slot amounts are set on the serialized object, and Deserialize reads nothing
            // back into this effect.
            AffectServiceEffectSerialized toSerialize = new AffectServiceEffectSerialized();

            return toSerialize;
        }
    }
}
