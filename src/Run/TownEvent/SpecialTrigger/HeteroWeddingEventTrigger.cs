/*
 * Handles a pair becoming ready to marry. The pair must be able to marry and must have different
 * Female flags. The trigger sorts the two into female and male by that flag, places each into its
 * configured actor slot of a copy of the linked special event, and offers the copy as an upcoming
 * town event. The subscriptions are removed on scene restart.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Couple;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.TownEvent.SpecialTrigger
{
    public class HeteroWeddingEventTrigger : SpecialEventTrigger
    {
        #region Fields & Properties

        /// <summary>
        /// Actor id target for the female villager.
        /// </summary>
        [SerializeField] ActorId femaleActorIdTarget;

        /// <summary>
        /// Actor id target for the male villager.
        /// </summary>
        [SerializeField] ActorId maleActorIdTarget;

        #endregion

        #region Methods

        /// <inheritdoc/>
        public override void AddListener()
        {
            // Fires for every pair that becomes ready to marry, whatever their sexes; AddVillagers
            // does the filtering.
            PotentialCouple.OnReadyToMarry += AddVillagers;

            SceneLoader.Instance.OnRestart += CheckOnRestart;
        }

        /// <inheritdoc/>
        public override void Copy(SpecialEventTrigger eventTriggerToCopy)
        {
            HeteroWeddingEventTrigger weddingEventTrigger = eventTriggerToCopy as HeteroWeddingEventTrigger;

            femaleActorIdTarget = weddingEventTrigger.femaleActorIdTarget;
            maleActorIdTarget = weddingEventTrigger.maleActorIdTarget;
        }

        /// <inheritdoc/>
        public override SpecialEventTrigger CreateInstance()
        {
            return new HeteroWeddingEventTrigger();
        }

        /// <inheritdoc/>
        public override void Init()
        {
        }

        void AddVillagers(Villager.Villager owner, Villager.Villager partner)
        {
            // Marriage eligibility is checked first, so an ineligible pair is logged as such even
            // when the two share a sex.
            if (!MarriedCouple.CanMarry(owner, partner))
            {
                TownManager.Instance.EventOwner.Log("HeteroWeddingEventTrigger failed because the villagers can't marry each other.", TPLib.Log.CLogLevel.WARNING);

                return;
            }

            // Equal Female flags mean the same sex: the method logs a warning and returns before
            // any copy is made.
            if (owner.Identity.PhysicalIdentity.Female == partner.Identity.PhysicalIdentity.Female)
            {
                TownManager.Instance.EventOwner.Log("HeteroWeddingEventTrigger failed because the villagers have the same sex.", TPLib.Log.CLogLevel.WARNING);

                return;
            }

            // The flags are known to differ here, so the two picks always give distinct villagers.
            // For example, owner Female=false and partner Female=true gives female=partner and
            // male=owner.
            Villager.Villager female = owner.Identity.PhysicalIdentity.Female ? owner : partner;
            Villager.Villager male = !owner.Identity.PhysicalIdentity.Female ? owner : partner;

            SpecialEvent specialEvent = TownManager.Instance.EventOwner.CopyEvent(this.SpecialEvent) as SpecialEvent;

            // The female slot is filled before the male slot; a target of ActorId.None skips that
            // slot.
            if (femaleActorIdTarget != ActorId.None)
            {
                EventSlot eventSlot = specialEvent.Slots[femaleActorIdTarget];

                if (!eventSlot.CanPopulate(female))
                {
                    TownManager.Instance.EventOwner.Log($"HeteroWeddingEventTrigger failed because we can't populate the slot {femaleActorIdTarget} with female.", TPLib.Log.CLogLevel.WARNING);

                    return;
                }

                eventSlot.ChangeVillager(female);
            }

            if (maleActorIdTarget != ActorId.None)
            {
                EventSlot eventSlot = specialEvent.Slots[maleActorIdTarget];

                // A refused male returns with the female already placed in the copy, and that copy
                // is not queued.
                if (!eventSlot.CanPopulate(male))
                {
                    TownManager.Instance.EventOwner.Log($"HeteroWeddingEventTrigger failed because we can't populate the slot {maleActorIdTarget} with male.", TPLib.Log.CLogLevel.WARNING);

                    return;
                }

                eventSlot.ChangeVillager(male);
            }

            // Reached only when both configured slots accepted their villagers.
            TownManager.Instance.EventOwner.TryAddUpcomingEvent(specialEvent);
        }

        void CheckOnRestart()
        {
            // Removes itself along with the marriage handler, so the trigger stops reacting after
            // one restart.
            SceneLoader.Instance.OnRestart -= CheckOnRestart;

            PotentialCouple.OnReadyToMarry -= AddVillagers;
        }

        #endregion
    }
}
