/*
 * Defines an event slot, a villager slot inside an event that is keyed by an actor id, along with
 * the ordering that decides in which order an event's slots are filled. Each slot carries outgoing
 * connections to other slots' actor ids and learns, through AddConnectionTargeting, which
 * connections point at it. The Can and Could methods test a villager against these rules, either
 * against the current candidate lists or on the villager alone. Init stamps this slot's id into
 * its connections and collects their distinct targets. EventSlotsOrderer then uses those targets
 * to place targeted slots ahead of the slots that target them, failing on a connection loop or a
 * missing target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework;
using Framework.Save;
using Kingdom.Run.Town;
using Kingdom.Run.TownEvent.EventSlotConnection;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.TownEvent
{
    [Serializable]
    public class EventSlot : VillagerSlot, ISerializable
    {
        /// <summary>
        /// Key of the slot within its event; Slots is indexed by it, and connections name slots by
        /// it.
        /// </summary>
        [SerializeField] ActorId actorId;

        [SerializeField, Tooltip("If true it means only the event itself can populate the slot, we will not try to find a matching villager.")]
        bool autoPopulate = false;

        [SerializeField, Tooltip("If true it means we can trigger the event even if this slot is empty.")]
        bool optional;

        /// <summary>
        /// SerializeReference lets the array hold different EventSlotConnection subclasses.
        /// </summary>
        [SerializeField, SerializeReference]
        EventSlotConnection.EventSlotConnection[] eventSlotConnections;

        public ActorId ActorId => actorId;
        public bool AutoPopulate => autoPopulate;
        /// <summary>
        /// Villager proposed for the slot during matching; AssignCandidate moves it into the slot.
        /// </summary>
        public Villager.Villager Candidate { get; set; } = null;
        public CoupleId CoupleId { get; set; } = CoupleId.None;
        public EventSlotConnection.EventSlotConnection[] EventSlotConnections => eventSlotConnections;
        /// <summary>
        /// Stays null until the first AddConnectionTargeting call; while null, the checks on
        /// incoming connections accept any villager.
        /// </summary>
        public List<EventSlotConnection.EventSlotConnection> ConnectionsTargetingThisSlot { get; private set; }
        public bool Optional => optional;
        /// <summary>
        /// Distinct target ids of this slot's connections, built by Init; it stays null when the
        /// slot has no connections.
        /// </summary>
        public List<ActorId> SlotConnectionTargets { get; private set; }

        #region EventSlotConnection
        public void AddConnectionTargeting(EventSlotConnection.EventSlotConnection connectionTargeting)
        {
            if (ConnectionsTargetingThisSlot == null)
            {
                ConnectionsTargetingThisSlot = new List<EventSlotConnection.EventSlotConnection>();
            }
            ConnectionsTargetingThisSlot.Add(connectionTargeting);
        }

        /// <summary>
        /// Checks the villager against each connection aimed at this slot, using the first
        /// candidate of the slot that owns the connection as the targeting villager. slotCandidates
        /// must hold a non-empty list for each of those slots, or the lookup throws.
        /// </summary>
        public bool CanBeTargeted(Run.Villager.Villager potentialVillager, Dictionary<ActorId, List<Run.Villager.Villager>> slotCandidates)
        {
            if (ConnectionsTargetingThisSlot == null)
            {
                return true;
            }

            for (int i = 0; i < ConnectionsTargetingThisSlot.Count; i++)
            {
                if (!ConnectionsTargetingThisSlot[i].CanBeTargeting(slotCandidates[ConnectionsTargetingThisSlot[i].SlotId][0], potentialVillager))
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Each outgoing connection must be able to link the villager to the candidate list of its
        /// target slot; a single failing connection rejects the villager, and a slot with no
        /// connections accepts anyone.
        /// </summary>
        public bool CanFindConnections(Run.Villager.Villager potentialVillager, Dictionary<ActorId, List<Run.Villager.Villager>> slotCandidates)
        {
            if (EventSlotConnections == null)
            {
                return true;
            }

            for (int i = 0; i < eventSlotConnections.Length; i++)
            {
                if (!EventSlotConnections[i].CanFindConnection(potentialVillager, slotCandidates[EventSlotConnections[i].TargetId]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Ignores a re-assignment of the same villager, so OnVillagerChanged fires only on a real
        /// change.
        /// </summary>
        public override void ChangeVillager(Run.Villager.Villager newVillager)
        {
            if (newVillager == Villager)
            {
                return;
            }

            Villager = newVillager;
            TriggerOnVillagerChanged();
        }

        /// <summary>
        /// Villager-only form of CanBeTargeted: each connection aimed at this slot must accept the
        /// villager, and no candidate lists are involved.
        /// </summary>
        public bool CouldBeTargeted(Run.Villager.Villager potentialTargetedVillager)
        {
            if (ConnectionsTargetingThisSlot == null)
            {
                return true;
            }

            for (int i = 0; i < ConnectionsTargetingThisSlot.Count; i++)
            {
                if (!ConnectionsTargetingThisSlot[i].CouldBeTargeted(potentialTargetedVillager))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Villager-only form of CanFindConnections: each outgoing connection must accept the
        /// villager as its source.
        /// </summary>
        public bool CouldBeTargeting(Run.Villager.Villager potentialTargetingVillager)
        {
            if (EventSlotConnections == null)
            {
                return true;
            }

            for (int i = 0; i < EventSlotConnections.Length; i++)
            {
                if (!EventSlotConnections[i].CouldBeTargeting(potentialTargetingVillager))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Copies the authored settings from a reference slot; the connection array is the
        /// reference's own array object, not a new one. refSlot must be an EventSlot.
        /// </summary>
        public override void Copy(VillagerSlot refSlot)
        {
            base.Copy(refSlot);
            EventSlot eventSlotToCopy = refSlot as EventSlot;
            actorId = eventSlotToCopy.actorId;
            autoPopulate = eventSlotToCopy.autoPopulate;
            optional = eventSlotToCopy.optional;
            eventSlotConnections = eventSlotToCopy.eventSlotConnections;
        }

        /// <summary>
        /// Marks each connection with this slot's ActorId as its source and builds
        /// SlotConnectionTargets without duplicates. Example: connections to B, B and C give [B,
        /// C].
        /// </summary>
        public override void Init()
        {
            // Init slot connections
            if (eventSlotConnections != null && eventSlotConnections.Length > 0)
            {
                SlotConnectionTargets = new List<ActorId>();
                for (int i = 0; i < eventSlotConnections.Length; i++)
                {
                    eventSlotConnections[i].SlotId = ActorId;
                    eventSlotConnections[i].Init();

                    if (!SlotConnectionTargets.Contains(EventSlotConnections[i].TargetId))
                    {
                        SlotConnectionTargets.Add(EventSlotConnections[i].TargetId);
                    }
                }
            }
        }

        /// <summary>
        /// Candidate is cleared after assignment, so a second call empties the slot.
        /// </summary>
        public void AssignCandidate()
        {
            ChangeVillager(Candidate);
            Candidate = null;
        }

        /// <summary>
        /// True when no actor id was set.
        /// </summary>
        private bool ShowActorIdError()
        {
            return ActorId == ActorId.None;
        }

        /// <summary>
        /// Saves only the villager id, which is null for an empty slot.
        /// </summary>
        public override ISerializedData Serialize()
        {
            return new EventSlotSerialized { VillagerId = Villager == null ? null : Villager.Id };
        }

        public class EventSlotSerialized : VillagerSlotSerialized { }
    }

    public static class EventSlotsOrderer
    {
        /// <summary>Orders the slots of a given event.</summary>
        /// <param name="refEvent">The event in which the slots will be ordered.</param>
        public static bool TryOrderSlots(Event refEvent)
        {
            // Rebuilds SlotsPriority from scratch. Each reference slot is placed, then its
            // connection targets are walked level by level, and each slot reached is placed too. A
            // target equal to the starting slot counts as a loop, and a missing target counts as
            // an error; either one makes the method return false with the list only partly built.
            refEvent.SlotsPriority = new List<ActorId>(refEvent.RefSlots.Length);

            for (int i = 0; i < refEvent.RefSlots.Length; i++)
            {
                EventSlot eventSlot = refEvent.Slots[refEvent.RefSlots[i].ActorId];
                TryAddSlotPriority(refEvent, eventSlot);

                if (eventSlot.EventSlotConnections == null || eventSlot.EventSlotConnections.Length == 0)
                {
                    continue;
                }

                // Ids already reached from this starting slot, so each is expanded once even when
                // several paths lead to it.
                List<ActorId> allFoundSlotIds = new();
                List<ActorId> targetedSlots = eventSlot.SlotConnectionTargets != null ? new List<ActorId>(eventSlot.SlotConnectionTargets) : null;

                while (targetedSlots != null && targetedSlots.Count > 0)
                {
                    List<ActorId> newTargetedSlots = new();

                    /// Verify all targeted slots.
                    for (int j = 0; j < targetedSlots.Count; j++)
                    {
                        if (targetedSlots[j] == eventSlot.ActorId)
                        {
                            TPSingleton<TownManager>.Instance.EventOwner.LogError($"The slot {eventSlot.ActorId} of {refEvent.Id} contains a connection loop.", CLogLevel.Error, true, true);
                            return false;
                        }

                        if (!allFoundSlotIds.Contains(targetedSlots[j]))
                        {
                            newTargetedSlots.Add(targetedSlots[j]);
                        }
                    }

                    // The list cleared here is a working copy, so the slots' own
                    // SlotConnectionTargets stay intact for later use.
                    targetedSlots.Clear();

                    for (int j = 0; j < newTargetedSlots.Count; j++)
                    {
                        allFoundSlotIds.Add(newTargetedSlots[j]);

                        // A targeted id with no slot in the event stops the ordering.
                        EventSlot newTargetedSlot = refEvent.Slots[newTargetedSlots[j]];
                        if (newTargetedSlot == null)
                        {
                            TPSingleton<TownManager>.Instance.EventOwner.LogError($"The slot {newTargetedSlots[j]} of {refEvent.Id} is targeted but does not exist.", CLogLevel.Error, true, true);
                            return false;
                        }

                        TryAddSlotPriority(refEvent, newTargetedSlot);

                        List<ActorId> newTargetedSlotTargetedSlots = newTargetedSlot.SlotConnectionTargets;
                        if (newTargetedSlotTargetedSlots != null)
                        {
                            targetedSlots.AddRange(newTargetedSlotTargetedSlots);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Inserts the slot just after the furthest slot it targets that is already in the list, or
        /// at the front when none is there, so targeted slots come first. Returns false when the
        /// slot is already placed. Example: from [A, B], a slot C targeting B goes to index 2,
        /// giving [A, B, C]; then a slot D targeting only A goes to index 1, giving [A, D, B, C].
        /// </summary>
        private static bool TryAddSlotPriority(Event refEvent, EventSlot slot)
        {
            if (refEvent.SlotsPriority.Contains(slot.ActorId))
            {
                return false;
            }

            List<ActorId> targetedSlotsIds = slot.SlotConnectionTargets;
            int insertIndex = 0;

            if (targetedSlotsIds != null && targetedSlotsIds.Count > 0)
            {
                for (int i = 0; i < targetedSlotsIds.Count; i++)
                {
                    if (refEvent.SlotsPriority.Contains(targetedSlotsIds[i]))
                    {
                        if (refEvent.SlotsPriority.IndexOf(targetedSlotsIds[i]) >= insertIndex)
                        {
                            insertIndex = refEvent.SlotsPriority.IndexOf(targetedSlotsIds[i]) + 1;
                        }
                    }
                }
            }

            refEvent.SlotsPriority.Insert(insertIndex, slot.ActorId);
            return true;
        }
    }
}
