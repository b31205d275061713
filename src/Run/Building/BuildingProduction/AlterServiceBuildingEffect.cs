/*
 * Common base for effects that deduct service amounts per worker slot. It supplies default answers
 * for an effect with no targeted service and a static OnServiceChanged event, shared by every
 * instance, which subclasses raise through TriggerOnServiceChanged.
 */
namespace Kingdom.Run.Building.BuildingProduction
{
    using Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
    using System;
    using Framework.Save;
    using Service;
    using EffectData;

    /// <summary>
    /// A generic class to manage service modification building production effects.
    /// </summary>
    [System.Serializable]
    public abstract class AlterServiceBuildingEffect : BuildingProductionEffect, ICanAffectService, IProductionEffectDataContainer, ISerializable
    {
        // Propriétés publiques
        public virtual bool HasATargetedService => false;

        /// <summary>
        /// An empty string by default, whereas the shown subclasses return null when they have no
        /// stat or service.
        /// </summary>
        public virtual string StatBonusId => string.Empty;

        public virtual string TargetedServiceKey => string.Empty;

        // Evenements
        public static event Action<WorkerSlot, Kingdom.Run.Service.Service, int> OnServiceChanged = (a, b, c) => { };

        // Méthodes publiques
        public abstract int GetFinalServiceAmount(WorkerSlot workerSlot, bool conditionsHaveBeenMet);

        public abstract int GetFinalServiceAmountToDisplay(WorkerSlot workerSlot, bool conditionsHaveBeenMet);

        public abstract Kingdom.Run.Service.Service?[] GetTargetedServices();

        public abstract int[] GetValues(WorkerSlot workerSlot, bool conditionsHaveBeenMet);


        /// <summary>
        /// The event starts with a no-op handler, so Invoke always has a delegate to call. Because
        /// it is static, each listener hears changes from every effect instance.
        /// </summary>
        public void TriggerOnServiceChanged(WorkerSlot workerSlot, Kingdom.Run.Service.Service service, int amount)
        {
            OnServiceChanged.Invoke(workerSlot, service, amount);
        }
        public abstract Kingdom.Run.Service.Service[]? GetServices(WorkerSlot workerSlot, bool conditionsHaveBeenMet);

        public abstract ProductionEffectData?[] GetProductionEffectData(WorkerSlot workerSlot, Building building, bool conditionsHaveBeenMet);
    }
}
