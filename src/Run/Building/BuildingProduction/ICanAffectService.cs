/*
 * Contract for production effects that can target services, giving service amounts for a worker
 * slot and triggering the effect.
 */
using Kingdom.Run.Notification;
using Kingdom.Run.Service;
using Kingdom.Run.Villager;

namespace Kingdom.Run.Building.BuildingProduction
{
    public interface ICanAffectService
    {
        bool     HasATargetedService { get; }
        string   StatBonusId         { get; }
        string   TargetedServiceKey  { get; }

        /// <summary>
        /// Both amount methods and TriggerEffect take the same worker slot and the same flag saying
        /// whether the production conditions have been met.
        /// </summary>
        int GetFinalServiceAmount(WorkerSlot workerSlot, bool conditionsHaveBeenMet);

        /// <summary>
        /// Kept apart from GetFinalServiceAmount, so the amount shown can differ from the amount
        /// applied.
        /// </summary>
        int GetFinalServiceAmountToDisplay(WorkerSlot workerSlot, bool conditionsHaveBeenMet);

        void TriggerEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet);

        Kingdom.Run.Service.Service[] GetTargetedServices();
    }
}
