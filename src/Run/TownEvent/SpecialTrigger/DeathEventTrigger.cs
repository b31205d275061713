/*
 * Listens to villagers leaving the town's villager list. For each one removed while dead, it
 * copies the linked special event, places that villager in the configured actor slot and offers
 * the copy as an upcoming town event.
 */
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.TownEvent.SpecialTrigger
{
    public class DeathEventTrigger : SpecialEventTrigger
    {
        #region Fields & Properties

        [SerializeField] ActorId deadActorIdTarget;

        #endregion

        #region Methods

        /// <inheritdoc/>
        public override void AddListener()
        {
            // Subscribes on the town's villager owner instance, so TownManager.Instance must
            // already exist when AddListener runs.
            TownManager.Instance.VillagerOwner.OnVillagerRemoved += CheckDeath;
        }

        /// <inheritdoc/>
        public override void Copy(SpecialEventTrigger eventTriggerToCopy)
        {
            DeathEventTrigger funeralEventTrigger = eventTriggerToCopy as DeathEventTrigger;

            deadActorIdTarget = funeralEventTrigger.deadActorIdTarget;
        }

        /// <inheritdoc/>
        public override SpecialEventTrigger CreateInstance()
        {
            return new DeathEventTrigger();
        }

        /// <inheritdoc/>
        public override void Init()
        {
        }

        void CheckDeath(Villager.Villager deadVillager)
        {
            // Removals of living villagers end here quietly, without a log entry.
            if (!deadVillager.IsDead)
                return;

            SpecialEvent specialEvent = TownManager.Instance.EventOwner.CopyEvent(this.SpecialEvent) as SpecialEvent;

            // ActorId.None skips the slot check, and the copy is queued with no villager assigned.
            if (deadActorIdTarget != ActorId.None)
            {
                EventSlot eventSlot = specialEvent.Slots[deadActorIdTarget];

                // A refused villager logs a warning, and the copy is dropped without being queued.
                if (!eventSlot.CanPopulate(deadVillager))
                {
                    TownManager.Instance.EventOwner.Log($"DeathEventTrigger failed because we can't populate the slot {deadActorIdTarget} with the dead Villager.", TPLib.Log.CLogLevel.WARNING);

                    return;
                }

                eventSlot.ChangeVillager(deadVillager);
            }

            TownManager.Instance.EventOwner.TryAddUpcomingEvent(specialEvent);
        }

        #endregion
    }
}
