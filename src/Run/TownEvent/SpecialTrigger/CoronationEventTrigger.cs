/*
 * Watches for a villager being placed in the castle owner slot. For each placement it copies the
 * linked special event, puts that villager into the configured actor slot and passes the copy to
 * the town's upcoming events. A scene restart removes both subscriptions.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.TownEvent.SpecialTrigger
{
    public class CoronationEventTrigger : SpecialEventTrigger
    {
        #region Fields & Properties

        /// <summary>
        /// Actor who will become sovereign.
        /// </summary>
        [SerializeField] ActorId sovereignActorIdTarget;

        #endregion

        #region Methods

        /// <inheritdoc/>
        public override void AddListener()
        {
            // The castle event is reached through its type, so the handler stays attached across
            // scenes until CheckOnRestart removes it.
            CastleOwnerSlot.OnVillagerAddedToCastleOwnerSlot += AddSovereign;

            SceneLoader.Instance.OnRestart += CheckOnRestart;
        }

        /// <inheritdoc/>
        public override void Copy(SpecialEventTrigger eventTriggerToCopy)
        {
            CoronationEventTrigger coronationEventTrigger = eventTriggerToCopy as CoronationEventTrigger;

            sovereignActorIdTarget = coronationEventTrigger.sovereignActorIdTarget;
        }

        /// <inheritdoc/>
        public override SpecialEventTrigger CreateInstance()
        {
            return new CoronationEventTrigger();
        }

        /// <inheritdoc/>
        public override void Init()
        {
        }

        void AddSovereign(Building.BuildingSlot buildingSlot, Villager.Villager sovereign)
        {
            // A null villager only logs a warning; no copy is made or queued.
            if (sovereign == null)
            {
                TownManager.Instance.EventOwner.Log("CoronationEventTrigger failed because the villager is null.", TPLib.Log.CLogLevel.WARNING);

                return;
            }

            // Each placement fills its own copy, so the event linked in StartListen is not filled
            // here.
            SpecialEvent specialEvent = TownManager.Instance.EventOwner.CopyEvent(this.SpecialEvent) as SpecialEvent;

            // With ActorId.None no slot receives the villager, but the copy is still queued.
            if (sovereignActorIdTarget != ActorId.None)
            {
                EventSlot eventSlot = specialEvent.Slots[sovereignActorIdTarget];

                // If the slot refuses the villager, the copy is dropped and nothing is queued.
                if (!eventSlot.CanPopulate(sovereign))
                {
                    TownManager.Instance.EventOwner.Log($"CoronationEventTrigger failed because we can't populate the slot {sovereignActorIdTarget} with sovereign.", TPLib.Log.CLogLevel.WARNING);

                    return;
                }

                eventSlot.ChangeVillager(sovereign);
            }

            TownManager.Instance.EventOwner.TryAddUpcomingEvent(specialEvent);
        }

        void CheckOnRestart()
        {
            // Removes both handlers, itself included, so a later restart does not call this
            // trigger again.
            SceneLoader.Instance.OnRestart -= CheckOnRestart;

            CastleOwnerSlot.OnVillagerAddedToCastleOwnerSlot -= AddSovereign;
        }

        #endregion
    }
}
