/*
 * Reacts when a couple's affection drops to zero. For married couples only, it copies the linked
 * special event and puts the couple's owner and partner into their configured actor slots. It then
 * offers the copy as an upcoming town event. Both subscriptions are removed when the scene
 * restarts.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Couple;
using Kingdom.Run.Couple.Affection;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.TownEvent.SpecialTrigger
{
    public class CoupleZeroAffectionEventTrigger : SpecialEventTrigger
    {
        #region Fields & Properties

        /// <summary>
        /// Owner of the couple.
        /// </summary>
        [SerializeField] ActorId ownerActorIdTarget;

        /// <summary>
        /// Partner of the couple.
        /// </summary>
        [SerializeField] ActorId partnerActorIdTarget;

        #endregion

        #region Methods

        /// <inheritdoc/>
        public override void AddListener()
        {
            // The affection event is reached through its type, so this handler also fires for
            // couples of every other villager until CheckOnRestart removes it.
            CoupleAffection.OnAffectionDroppedToZero += CheckAffection;

            SceneLoader.Instance.OnRestart += CheckOnRestart;
        }

        /// <inheritdoc/>
        public override void Copy(SpecialEventTrigger eventTriggerToCopy)
        {
            CoupleZeroAffectionEventTrigger coupleZeroAffectionEventTrigger = eventTriggerToCopy as CoupleZeroAffectionEventTrigger;

            ownerActorIdTarget = coupleZeroAffectionEventTrigger.ownerActorIdTarget;
            partnerActorIdTarget = coupleZeroAffectionEventTrigger.partnerActorIdTarget;
        }

        /// <inheritdoc/>
        public override SpecialEventTrigger CreateInstance()
        {
            return new CoupleZeroAffectionEventTrigger();
        }

        /// <inheritdoc/>
        public override void Init()
        {
        }

        void CheckAffection(Couple.Couple coupleVillager)
        {
            // Unmarried couples only log a warning, and no copy is made.
            if (!coupleVillager.IsMarried())
            {
                TownManager.Instance.EventOwner.Log("CoupleZeroAffectionEventTrigger failed because the couple isn't married.", TPLib.Log.CLogLevel.WARNING);

                return;
            }

            // A new copy per signal keeps the template event linked in StartListen untouched.
            SpecialEvent specialEvent = TownManager.Instance.EventOwner.CopyEvent(this.SpecialEvent) as SpecialEvent;

            // The owner is placed before the partner; either target set to ActorId.None skips that
            // slot and its check.
            if (ownerActorIdTarget != ActorId.None)
            {
                EventSlot eventSlot = specialEvent.Slots[ownerActorIdTarget];

                if (!eventSlot.CanPopulate(coupleVillager.Owner))
                {
                    TownManager.Instance.EventOwner.Log($"CoupleZeroAffectionEventTrigger failed because we can't populate the slot {ownerActorIdTarget} with owner.", TPLib.Log.CLogLevel.WARNING);

                    return;
                }

                eventSlot.ChangeVillager(coupleVillager.Owner);
            }

            if (partnerActorIdTarget != ActorId.None)
            {
                EventSlot eventSlot = specialEvent.Slots[partnerActorIdTarget];

                // If the partner is refused, the method returns with the owner already in the
                // copy; that copy is never queued.
                if (!eventSlot.CanPopulate(coupleVillager.Partner))
                {
                    TownManager.Instance.EventOwner.Log($"CoupleZeroAffectionEventTrigger failed because we can't populate the slot {partnerActorIdTarget} with partner.", TPLib.Log.CLogLevel.WARNING);

                    return;
                }

                eventSlot.ChangeVillager(coupleVillager.Partner);
            }

            // Reached only when every configured slot accepted its villager.
            TownManager.Instance.EventOwner.TryAddUpcomingEvent(specialEvent);
        }

        void CheckOnRestart()
        {
            // Unsubscribes itself too, so one restart detaches this trigger for good.
            SceneLoader.Instance.OnRestart -= CheckOnRestart;

            CoupleAffection.OnAffectionDroppedToZero -= CheckAffection;
        }

        #endregion
    }
}
