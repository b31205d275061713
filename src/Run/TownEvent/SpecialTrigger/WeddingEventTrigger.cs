/*
 * Handles a pair becoming ready to marry, whatever their sexes. If the two can marry, it copies
 * the linked special event, places the owner and the partner into their configured actor slots as
 * they were received, and offers the copy as an upcoming town event. A scene restart removes both
 * subscriptions.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Couple;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.TownEvent.SpecialTrigger
{
    public class WeddingEventTrigger : SpecialEventTrigger
    {
        #region Fields & Properties

        /// <summary>
        /// Target the wedding owner.
        /// </summary>
        [SerializeField] ActorId ownerActorIdTarget;

        /// <summary>
        /// Target the wedding partner.
        /// </summary>
        [SerializeField] ActorId partnerActorIdTarget;

        #endregion

        #region Methods

        /// <inheritdoc/>
        public override void AddListener()
        {
            // The readiness event is reached through its type, so every pair in the town reaches
            // AddVillagers until CheckOnRestart runs.
            PotentialCouple.OnReadyToMarry += AddVillagers;

            SceneLoader.Instance.OnRestart += CheckOnRestart;
        }

        /// <inheritdoc/>
        public override void Copy(SpecialEventTrigger eventTriggerToCopy)
        {
            WeddingEventTrigger weddingEventTrigger = eventTriggerToCopy as WeddingEventTrigger;

            ownerActorIdTarget = weddingEventTrigger.ownerActorIdTarget;
            partnerActorIdTarget = weddingEventTrigger.partnerActorIdTarget;
        }

        /// <inheritdoc/>
        public override SpecialEventTrigger CreateInstance()
        {
            return new WeddingEventTrigger();
        }

        /// <inheritdoc/>
        public override void Init()
        {
        }

        void AddVillagers(Villager.Villager owner, Villager.Villager partner)
        {
            // An ineligible pair logs a warning before any copy is made, so a rejected pair leaves
            // nothing behind.
            if (!MarriedCouple.CanMarry(owner, partner))
            {
                TownManager.Instance.EventOwner.Log("WeddingEventTrigger failed because the villagers can't marry each other.", TPLib.Log.CLogLevel.WARNING);

                return;
            }

            // A new copy per pair keeps the template event linked in StartListen free of
            // villagers.
            SpecialEvent specialEvent = TownManager.Instance.EventOwner.CopyEvent(this.SpecialEvent) as SpecialEvent;

            // The owner is placed first; a target of ActorId.None skips the slot and its check.
            if (ownerActorIdTarget != ActorId.None)
            {
                EventSlot eventSlot = specialEvent.Slots[ownerActorIdTarget];

                if (!eventSlot.CanPopulate(owner))
                {
                    TownManager.Instance.EventOwner.Log($"WeddingEventTrigger failed because we can't populate the slot {ownerActorIdTarget} with owner.", TPLib.Log.CLogLevel.WARNING);

                    return;
                }

                eventSlot.ChangeVillager(owner);
            }

            if (partnerActorIdTarget != ActorId.None)
            {
                EventSlot eventSlot = specialEvent.Slots[partnerActorIdTarget];

                // A refused partner returns with the owner already in the copy, which is then
                // discarded instead of queued.
                if (!eventSlot.CanPopulate(partner))
                {
                    TownManager.Instance.EventOwner.Log($"WeddingEventTrigger failed because we can't populate the slot {partnerActorIdTarget} with partner.", TPLib.Log.CLogLevel.WARNING);

                    return;
                }

                eventSlot.ChangeVillager(partner);
            }

            // Reached only when both configured slots accepted their villagers.
            TownManager.Instance.EventOwner.TryAddUpcomingEvent(specialEvent);
        }

        void CheckOnRestart()
        {
            // Removes this handler as well as the marriage handler, so one restart detaches the
            // trigger completely.
            SceneLoader.Instance.OnRestart -= CheckOnRestart;

            PotentialCouple.OnReadyToMarry -= AddVillagers;
        }

        #endregion
    }
}
