/*
 * Treats each villager added to the town whose parents are known as a birth. It copies the linked
 * special event and fills up to three actor slots: the newborn, then the mother and then the
 * father. The filled copy is offered as an upcoming town event. Any slot that refuses its villager
 * stops the process and logs an error.
 */
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.TownEvent.SpecialTrigger
{
    public class NewBornEventTrigger : SpecialEventTrigger
    {
        #region Fields & Properties

        /// <summary>
        /// Target the actor mother.
        /// </summary>
        [SerializeField] ActorId motherActorIdTarget;

        /// <summary>
        /// Target the actor father.
        /// </summary>
        [SerializeField] ActorId fatherActorIdTarget;

        /// <summary>
        /// Target the new born actor.
        /// </summary>
        [SerializeField] ActorId newBornActorIdTarget;

        #endregion

        #region Methods

        /// <inheritdoc/>
        public override void AddListener()
        {
            // This event is raised for every added villager, not only births; the ParentsKnown
            // check below does the filtering.
            TownManager.Instance.VillagerOwner.OnVillagerAdded += CheckNewBorn;
        }

        /// <inheritdoc/>
        public override void Copy(SpecialEventTrigger eventTriggerToCopy)
        {
            NewBornEventTrigger newBornEventTrigger = eventTriggerToCopy as NewBornEventTrigger;

            motherActorIdTarget = newBornEventTrigger.motherActorIdTarget;
            fatherActorIdTarget = newBornEventTrigger.fatherActorIdTarget;
            newBornActorIdTarget = newBornEventTrigger.newBornActorIdTarget;
        }

        /// <inheritdoc/>
        public override SpecialEventTrigger CreateInstance()
        {
            return new NewBornEventTrigger();
        }

        /// <inheritdoc/>
        public override void Init()
        {
        }

        void CheckNewBorn(Villager.Villager newBorn)
        {
            // Villagers with unknown parents return quietly, so no copy is made for them.
            if (!newBorn.Legacy.Relative.ParentsKnown)
                return;

            SpecialEvent specialEvent = TownManager.Instance.EventOwner.CopyEvent(this.SpecialEvent) as SpecialEvent;

            // The slots are filled in a fixed order: newborn, then mother, then father. A failure
            // at any step abandons the partly filled copy.
            if (newBornActorIdTarget != ActorId.None)
            {
                EventSlot eventSlot = specialEvent.Slots[newBornActorIdTarget];

                if (!eventSlot.CanPopulate(newBorn))
                {
                    // A refused slot is reported through LogError at ERROR level, where the other
                    // triggers log a warning.
                    TownManager.Instance.EventOwner.LogError($"NewBornEventTrigger failed because we can't populate the slot {newBornActorIdTarget} with new born.", TPLib.Log.CLogLevel.ERROR, true, true);

                    return;
                }

                eventSlot.ChangeVillager(newBorn);
            }

            if (motherActorIdTarget != ActorId.None)
            {
                EventSlot eventSlot = specialEvent.Slots[motherActorIdTarget];

                // The mother slot is filled from ParentOwner.
                if (!eventSlot.CanPopulate(newBorn.Legacy.Relative.ParentOwner))
                {
                    TownManager.Instance.EventOwner.LogError($"NewBornEventTrigger failed because we can't populate the slot {motherActorIdTarget} with new born's mother.", TPLib.Log.CLogLevel.ERROR, true, true);

                    return;
                }

                eventSlot.ChangeVillager(newBorn.Legacy.Relative.ParentOwner);
            }

            if (fatherActorIdTarget != ActorId.None)
            {
                EventSlot eventSlot = specialEvent.Slots[fatherActorIdTarget];

                // The father slot is filled from ParentPartner.
                if (!eventSlot.CanPopulate(newBorn.Legacy.Relative.ParentPartner))
                {
                    TownManager.Instance.EventOwner.LogError($"NewBornEventTrigger failed because we can't populate the slot {fatherActorIdTarget} with new born's father.", TPLib.Log.CLogLevel.ERROR, true, true);

                    return;
                }

                eventSlot.ChangeVillager(newBorn.Legacy.Relative.ParentPartner);
            }

            // Queued only after every configured slot has accepted its villager.
            TownManager.Instance.EventOwner.TryAddUpcomingEvent(specialEvent);
        }

        #endregion
    }
}
