/*
 * Spreads one total service amount across several services for a worker slot.
 * GetFinalServiceAmount derives the total from a fixed base plus a bonus scaled by a stat of the
 * villager. TriggerEffect splits that total by integer division into one share per
 * ServiceTargeted. Each ServiceTargeted applies its share negated to the town's services and
 * records it per slot, so a later change swaps amounts and RemoveEffect gives them back. Init must
 * run before any trigger, to give each entry its back-reference.
 */
namespace Kingdom.Run.Building.BuildingProduction
{
    using System;
    using System.Collections.Generic;
    using Framework.Save;
    using Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
    using EffectData;
    using TPLib.Localization;
    using Service;
    using Stat;
    using Town;
    using UnityEngine;

    /// <summary>
    /// Business logique linked to the "AffectSeveralServices building production effect.
    /// </summary>
    [System.Serializable]
    public class AffectSeveralServicesBuildingEffect : AlterServiceBuildingEffect
    {
        /// <summary>
        /// Tracks, for one service, the share each worker slot currently applies. The size of each
        /// share is decided by the outer effect.
        /// </summary>
        [System.Serializable]
        public class ServiceTargeted
        {
            public Kingdom.Run.Service.Service ServiceAffected => serviceAffected;

            // Variables sérialisées de la classe
            [SerializeField] private Kingdom.Run.Service.Service serviceAffected;

            // Variables non sérialisées de la classe
            private Dictionary<WorkerSlot, int> currentAmounts = new Dictionary<WorkerSlot, int>();

            [NonSerialized] private AffectSeveralServicesBuildingEffect affectSeveralServicesBuildingEffect = default!;

            // Méthodes publiques
            public void RemoveEffect(WorkerSlot oldWorkerSlot)
            {
                // Gives back the recorded share for the slot and forgets it; a slot never
                // triggered is ignored.
                if (currentAmounts.ContainsKey(oldWorkerSlot))
                {
                    TownManager.Instance.ServicesOwner.ChangeServiceValue(serviceAffected.Id, currentAmounts[oldWorkerSlot], oldWorkerSlot.Building.NameLocaKey, oldWorkerSlot.UniqueId.Suffix.ToString());
                    currentAmounts.Remove(oldWorkerSlot);
                }
            }

            public void Init(AffectSeveralServicesBuildingEffect effect)
            {
                affectSeveralServicesBuildingEffect = effect;
                // Replaces the per-slot record, so shares applied before a second Init are no
                // longer known to RemoveEffect.
                currentAmounts = new Dictionary<WorkerSlot, int>();
            }

            /// <summary>
            /// A new slot takes -serviceValue. A changed value gives back the recorded share and
            /// takes the new one, so with 3 recorded and 4 now the service gets +3 then -4.
            /// Listeners get the full negated share. There is no check that the slot still belongs
            /// to its building, and no tooltip refresh.
            /// </summary>
            public void TriggerEffect(WorkerSlot workerSlot, int serviceValue)
            {
                if (!currentAmounts.ContainsKey(workerSlot))
                {
                    TownManager.Instance.ServicesOwner.ChangeServiceValue(serviceAffected.Id, -serviceValue, workerSlot.Building.NameLocaKey, workerSlot.UniqueId.Suffix.ToString());
                    currentAmounts.Add(workerSlot, serviceValue);
                    affectSeveralServicesBuildingEffect.TriggerOnServiceChanged(workerSlot, serviceAffected, -serviceValue);
                }
                else if (serviceValue != currentAmounts[workerSlot])
                {
                    TownManager.Instance.ServicesOwner.ChangeServiceValue(serviceAffected.Id, currentAmounts[workerSlot], workerSlot.Building.NameLocaKey, workerSlot.UniqueId.Suffix.ToString());
                    TownManager.Instance.ServicesOwner.ChangeServiceValue(serviceAffected.Id, -serviceValue, workerSlot.Building.NameLocaKey, workerSlot.UniqueId.Suffix.ToString());
                    currentAmounts[workerSlot] = serviceValue;
                    affectSeveralServicesBuildingEffect.TriggerOnServiceChanged(workerSlot, serviceAffected, -serviceValue);
                }

                TownManager.Instance.BuildingOwner.Log($"The slot {workerSlot.GetType().Name} triggered AffectSeveralServicesBuildingEffect in {workerSlot.Building.Id} the {serviceAffected.Id} service amout of this slot is now {currentAmounts[workerSlot]}.");
            }
        }

        public class AffectServiceEffectSerialized : BuildingProdEffectSerialized { }

        public static class Constants
        {
            public const string Id = "AffectSeveralServices";
        }

        // Variables sérialisées de la classe
        [SerializeField] private Kingdom.Run.Stat.Stat statBonus = default!;

        [SerializeField] private int baseServiceAmount = 10;

        /// <summary>
        /// x is the bonus when the stat's percentage is 0 and y when it is 1, so with this default
        /// a higher stat lowers the total.
        /// </summary>
        [SerializeField] private Vector2Int bonusServiceAmountRange = new Vector2Int(0, -10);

        [SerializeField] private ServiceTargeted[] servicesAffected = default!;

        // Propriétés publiques
        public override string DescriptionLoca => Localizer.Get(DescriptionKey);

        public override string Id => Constants.Id;

        public override bool HasATargetedService => servicesAffected != null && servicesAffected.Length > 0;

        public override string StatBonusId => statBonus != null ? statBonus.Id : null;

        /// <summary>
        /// A fixed key, since no single service describes this effect.
        /// </summary>
        public override string TargetedServiceKey => "WorkerSlot_AllServicesAffected";

        // Méthodes publiques
        public override bool CanTriggerEffect() => true;

        public override void EnableEffect()
        {
            for (var i = 0; i < servicesAffected.Length; i++)
            {
                TownManager.Instance.ServicesOwner.Log($"Try to active the service : {servicesAffected[i].ServiceAffected.Id}");
                TownManager.Instance.ServicesOwner.GetServiceById(servicesAffected[i].ServiceAffected.Id).SetActivated(true);
            }
        }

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
            // The total is computed once and then handed out in shares across the entries.
            var amountRemaining = GetFinalServiceAmount(workerSlot, conditionsHaveBeenMet);

            TownManager.Instance.BuildingOwner.Log($"The slot {workerSlot.GetType().Name} triggered AffectSeveralServicesBuildingEffect in {workerSlot.Building.Id} " +
                $"and try to increase {servicesAffected.Length} different services with a total of {amountRemaining} service amount.");

            for (int i = 0; i < servicesAffected.Length; ++i)
            {
                // Each share is what remains divided by the entries left, truncated toward zero,
                // so the last entry takes the remainder and the shares always add up to the total.
                // For example, 10 over three services gives 3, 3 then 4, and -10 gives -3, -3 then
                // -4.
                int serviceValue = amountRemaining / (servicesAffected.Length - i);
                servicesAffected[i].TriggerEffect(workerSlot, serviceValue);
                amountRemaining -= serviceValue;
            }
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
            int value = 0;

            bool IsIllegalSlot = workerSlot is BuildingIllegal.BuildingIllegalSlot;

            // An illegal slot with unmet conditions takes the y bound as its bonus, so the value
            // shown for it already includes the bonus.
            if (!conditionsHaveBeenMet && IsIllegalSlot)
            {
                value = this.bonusServiceAmountRange.y; //If we want a usefull tooltip we need the nexgt bonus...
            }
            else if (statBonus != null && workerSlot.Villager != null)
            {
                // The bonus is interpolated from x toward y by the stat's percentage and then cast
                // to int, which truncates toward zero. With the default (0, -10) and a percentage
                // of 0.35, -3.5 becomes -3, and a base of 10 gives a total of 7.
                int differenceBonus = this.bonusServiceAmountRange.y - this.bonusServiceAmountRange.x;
                value = this.bonusServiceAmountRange.x + (int)(differenceBonus * workerSlot.Villager.StatsOwner.GetStatById(statBonus.Id).GetCurrentPercentage());
            }

            // Unmet conditions give 0 except on an illegal slot. Met conditions without a villager
            // or stat bonus give just the base amount.
            return (conditionsHaveBeenMet || IsIllegalSlot ? this.baseServiceAmount + value : 0);
        }

        public override int GetFinalServiceAmountToDisplay(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
            // The total divided by the number of services, rounded up. For 10 over 3 this shows 4,
            // the largest share TriggerEffect hands out; for -10 it shows -3.
            return Mathf.CeilToInt((float)this.GetFinalServiceAmount(workerSlot, conditionsHaveBeenMet) / (float)this.servicesAffected.Length);
        }

        public override Kingdom.Run.Service.Service?[] GetTargetedServices()
        {
            if (this.servicesAffected.Length == 0)
                return null;

            Kingdom.Run.Service.Service[] services = new Kingdom.Run.Service.Service[this.servicesAffected.Length];
            for (int i = 0; i < this.servicesAffected.Length; i++)
            {
                services[i] = this.servicesAffected[i].ServiceAffected;
            }

            return services;
        }

        public override int[] GetValues(WorkerSlot workerSlot, bool conditionsHaveBeenMet)
        {
            int finalServiceAmount = this.GetFinalServiceAmount(workerSlot, conditionsHaveBeenMet);
            int[] values = new int[this.servicesAffected.Length];
            for (int i = 0; i < this.servicesAffected.Length; i++)
            {
                // Every element holds the whole total, not the share TriggerEffect gives that
                // service.
                values[i] = finalServiceAmount;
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
            int finalServiceAmount = workerSlot != null ? this.GetFinalServiceAmount(workerSlot, conditionsHaveBeenMet) : 0;
            for (int i = 0; i < productionEffectDatas.Length; i++)
            {
                // BaseValue and Range are the serialized values with no difficulty modifier
                // applied, and no skill stat or tooltip interpreter is set.
                productionEffectDatas[i] = new ServiceProductionEffectData(finalServiceAmount, services[i])
                {
                    BaseValue = this.baseServiceAmount,
                    Range = this.bonusServiceAmountRange,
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
            // No amounts are set on the serialized object, and Deserialize reads nothing back into
            // this effect.
            AffectServiceEffectSerialized toSerialize = new AffectServiceEffectSerialized();

            return toSerialize;
        }
    }
}
