/*
 * Runtime model of a town event, with its slots, candidate villagers, conditions and content tree.
 * A template asset is turned into a working event by CreateInstance, then Copy, then Init. Init
 * clones the slots, links their connections, builds the conditions and clones the root content,
 * and every content in that tree registers itself in AllSubContents. CanTriggerEvent checks the
 * conditions and then searches for a villager assignment in three passes over SlotsPriority,
 * leaving the chosen villager as each slot's Candidate. Populate later commits those candidates,
 * and ForcePopulate assigns villagers directly without any search.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using Kingdom.Application;
using Kingdom.Application.Generic;
using Kingdom.Run.TownEvent.EventCondition;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using TPLib;
using Framework;

namespace Kingdom.Run.TownEvent
{
    public abstract class Event : SerializedScriptableObject
    {
        [SerializeField, Tooltip("Outside conditions like resource value etc.")] private EventCondition.EventCondition[] conditions;
        [SerializeField] private EventSlot[] slots;
        [SerializeField] private EventContent content;
        [SerializeField] private DicoToSetGOSwitchSprite dicoToSetGoSwitchSprite;



        /// <summary>
        /// Returns a new object of the concrete type. Copy and then Init must be called on it
        /// before it can be used.
        /// </summary>
        public abstract Event CreateInstance();



        /// <summary>
        /// Created on the first registration and keyed by content id. After Init it holds the root
        /// content and every nested sub-event content, because each EventContent.Init registers
        /// itself here.
        /// </summary>
        public Dictionary<string, EventContent> AllSubContents { get; private set; }
        public EventConditions EventConditions { get; private set; }
        /// <summary>
        /// Runtime clone of the serialized content, built in Init. Id still reads the serialized
        /// field, which Copy shares with the template.
        /// </summary>
        public EventContent Content { get; private set; }
        public string Id => content.Id;
        public EventCondition.EventCondition[] RefConditions => conditions;
        public EventSlot[] RefSlots => slots;
        /// <summary>
        /// Runtime clones of the serialized slots, keyed by actor id. Init aborts on a duplicate
        /// id, leaving this dictionary partly filled.
        /// </summary>
        public Dictionary<ActorId, EventSlot> Slots { get; private set; }
        /// <summary>
        /// Rebuilt on every CanTriggerEvent call. When the search succeeds, each filled slot's list
        /// is narrowed to its one chosen villager.
        /// </summary>
        public Dictionary<ActorId, List<Villager.Villager>> SlotsCandidates { get; private set; }
        /// <summary>
        /// Position i is the i-th slot handled by every loop, and it is also the slot that receives
        /// eventPopulation[i] in ForcePopulate, so it must hold one entry per slot.
        /// </summary>
        public List<ActorId> SlotsPriority { get; set; }
        public bool WasForced { get; protected set; }



        /// <summary>
        /// A null content is ignored. A duplicate id is logged and the first content stays
        /// registered.
        /// </summary>
        public void AddSubContentReference(EventContent eventContent)
        {
            if (eventContent == null)
                return;

            if (AllSubContents == null)
                AllSubContents = new Dictionary<string, EventContent>();


            if (AllSubContents.ContainsKey(eventContent.Id))
            {
                TownManager.Instance.EventOwner.LogError($"The event {Id} contains sub-contents with the same Id ({eventContent.Id}).");
                return;
            }


            AllSubContents.Add(eventContent.Id, eventContent);
        }



        /// <summary>
        /// Requires Init to have completed, because Slots, SlotsCandidates, SlotsPriority and
        /// Content are all read here. Returns false at the first slot that cannot be filled.
        /// </summary>
        public virtual bool CanTriggerEvent()
        {
            if (!EventConditions.AreConditionsMet())
                return false;


            // Works on a shuffled copy, and the later Find takes the first match, so ties between
            // equally valid villagers are broken at random on each call.
            List<Villager.Villager> remainingVillagers = new(TownManager.Instance.VillagerOwner.LivingVillagers);
            remainingVillagers.Shuffle();


            SlotsCandidates.Clear();

            for (int i = 0; i < Slots.Count; i++)
            {
                EventSlot eventSlot = Slots[SlotsPriority[i]];

                // Auto-populated slots already hold a villager set by the event.
                // IsAutoPopulateWrong validates it and seeds the slot's candidate list with that
                // villager alone.
                if (eventSlot.AutoPopulate)
                {
                    if (IsAutoPopulateWrong(eventSlot))
                        return false;

                    continue;
                }



                // Each manual slot starts from the full shuffled list and keeps only the villagers
                // its own filters accept.
                SlotsCandidates[eventSlot.ActorId] = new List<Villager.Villager>(remainingVillagers);
                SlotsCandidates[eventSlot.ActorId].RemoveAll((villager) => !eventSlot.CanPopulate(villager));


                if (eventSlot.EventSlotConnections != null && eventSlot.EventSlotConnections.Length > 0)
                    SlotsCandidates[eventSlot.ActorId].RemoveAll((villager) => !eventSlot.CouldBeTargeting(villager));


                if (eventSlot.ConnectionsTargetingThisSlot != null && eventSlot.ConnectionsTargetingThisSlot.Count > 0)
                    SlotsCandidates[eventSlot.ActorId].RemoveAll((villager) => !eventSlot.CouldBeTargeted(villager));


                // An empty list aborts the check only when the slot is required.
                if (CheckIfVillagerMissing(SlotsCandidates[eventSlot.ActorId].Count > 0, eventSlot))
                    return false;
            }


            // This pass runs after every slot has a candidate list, because CanFindConnections
            // inspects the lists of other slots.
            for (int i = 0; i < Slots.Count; i++)
            {
                EventSlot eventSlot = Slots[SlotsPriority[i]];

                if (eventSlot.AutoPopulate)
                {
                    if (eventSlot.Villager == null)
                        return false;

                    continue;
                }


                if (eventSlot.EventSlotConnections == null)
                    continue;


                SlotsCandidates[eventSlot.ActorId].RemoveAll((villager) => !eventSlot.CanFindConnections(villager, SlotsCandidates));
            }



            // Runs from the last priority slot to the first.
            for (int i = Slots.Count - 1; i >= 0; i--)
            {
                EventSlot eventSlot = Slots[SlotsPriority[i]];

                if (eventSlot.AutoPopulate)
                    continue;


                // Clearing this slot first keeps a villager left in it from counting as already
                // taken.
                eventSlot.ChangeVillager(null);

                List<EventSlot> slots = new(Slots.Values);
                // A villager counts as taken when any slot holds it as Candidate or Villager, so
                // no villager fills two slots. It must also pass CanBeTargeted against the current
                // candidate lists.
                Villager.Villager villagerFound = SlotsCandidates[eventSlot.ActorId].Find((villager) => slots.Find((slot) => slot.Candidate == villager || slot.Villager == villager) == null && eventSlot.CanBeTargeted(villager, SlotsCandidates));


                // A required slot with no match aborts. An optional slot is simply left empty.
                if (CheckIfVillagerMissing(villagerFound != null, eventSlot))
                    return false;



                if (villagerFound != null)
                {
                    TownManager.Instance.EventOwner.Log($"{villagerFound.Id} is a match for the slot {eventSlot.ActorId}.");
                    eventSlot.Candidate = villagerFound;


                    // Narrowing the list to the chosen villager lets the CanBeTargeted checks of
                    // the slots handled later see this choice as fixed.
                    SlotsCandidates[eventSlot.ActorId].Clear();
                    SlotsCandidates[eventSlot.ActorId].Add(villagerFound);
                }
            }


            // Even when every slot is filled, the root content's sub-check has the final say.
            return Content.CanTriggerSubEvent();
        }



        /// <summary>
        /// Shares the template arrays and content by reference. Init later clones the slots and the
        /// content, so runtime changes to those clones stay off the template.
        /// </summary>
        public virtual void Copy(Event eventToCopy)
        {
            conditions = eventToCopy.conditions;
            slots = eventToCopy.slots;
            content = eventToCopy.content;

            name = eventToCopy.name;
        }



        /// <summary>
        /// eventPopulation must have at least SlotsPriority.Count entries, otherwise the indexing
        /// throws. No slot filter is applied here.
        /// </summary>
        public virtual void ForcePopulate(Villager.Villager[] eventPopulation)
        {
            for (int i = 0; i < SlotsPriority.Count; i++)
                Slots[SlotsPriority[i]].ChangeVillager(eventPopulation[i]);

            WasForced = true;
        }



        /// <summary>
        /// Returns null for an unknown actor id or an empty slot.
        /// </summary>
        public Villager.Villager GetVillagerFromActorId(ActorId actorId)
        {
            if (!Slots.ContainsKey(actorId))
                return null;


            EventSlot targetEventSlot = Slots[actorId];
            if (targetEventSlot != null)
                if (targetEventSlot.Villager != null)
                    return targetEventSlot.Villager;


            return null;
        }



        /// <summary>
        /// The order of steps matters. Slots must exist before ordering, ordering must succeed
        /// before connections are linked, and Content needs Event set before its Init registers
        /// with this event.
        /// </summary>
        public virtual void Init()
        {
            Slots = new Dictionary<ActorId, EventSlot>();
            for (int i = 0; i < slots.Length; i++)
            {
                if (Slots.ContainsKey(slots[i].ActorId))
                {
                    TownManager.Instance.EventOwner.LogError($"The slot id {slots[i].ActorId} in {Id} appears more than once.");
                    return;
                }


                EventSlot slot = new();
                slot.Copy(slots[i]);
                slot.Init();
                Slots.Add(slot.ActorId, slot);
            }


            // On failure, SlotsCandidates, EventConditions and Content stay unset.
            if (!EventSlotsOrderer.TryOrderSlots(this))
            {
                TownManager.Instance.EventOwner.LogError($"Abort event {Id} init because the slots connections are wrong.");
                return;
            }


            // Each outgoing connection is also registered on its target slot. This fills the
            // ConnectionsTargetingThisSlot lists that CanTriggerEvent filters on, and it requires
            // every target id to exist in Slots.
            foreach (KeyValuePair<ActorId, EventSlot> valuePair in Slots)
            {
                if (valuePair.Value.EventSlotConnections != null && valuePair.Value.EventSlotConnections.Length > 0)
                {
                    for (int j = 0; j < valuePair.Value.EventSlotConnections.Length; j++)
                        Slots[valuePair.Value.EventSlotConnections[j].TargetId].AddConnectionTargeting(valuePair.Value.EventSlotConnections[j]);
                }
            }


            SlotsCandidates = new Dictionary<ActorId, List<Villager.Villager>>(Slots.Count);

            EventConditions = new EventConditions(this);
            EventConditions.Init();

            Content = new EventContent();
            Content.Copy(content);
            // Must come before Content.Init, which calls Event.AddSubContentReference.
            Content.Event = this;
            Content.Init();
        }



        /// <summary>
        /// Commits the candidates chosen by CanTriggerEvent. Auto-populated slots are skipped. A
        /// required slot without a candidate logs an error and stops, and slots handled before it
        /// stay assigned.
        /// </summary>
        public virtual void Populate()
        {
            for (int i = 0; i < Slots.Count; i++)
            {
                if (Slots[SlotsPriority[i]].AutoPopulate)
                    continue;



                if (Slots[SlotsPriority[i]].Candidate != null)
                {
                    Slots[SlotsPriority[i]].AssignCandidate();
                    continue;
                }



                if (!Slots[SlotsPriority[i]].Optional)
                {
                    TownManager.Instance.EventOwner.LogError($"The event {Id} failed to populate its slots");
                    return;
                }
            }
        }



        /// <summary>
        /// Returns true on failure, meaning the slot has no villager or its own CanPopulate rejects
        /// that villager. On success the slot's candidate list becomes just that villager.
        /// </summary>
        private bool IsAutoPopulateWrong(EventSlot eventSlot)
        {
            bool failureMissingVillagerForAutoPopulate = eventSlot.Villager == null || !eventSlot.CanPopulate(eventSlot.Villager);


            if (failureMissingVillagerForAutoPopulate)
            {
                TownManager.Instance.EventOwner.Log($"Can not trigger the event {Id}{GetInstanceID()} because the slot {eventSlot.ActorId} should already be populated with a living villager by the event itself.");
                return failureMissingVillagerForAutoPopulate;
            }



            TownManager.Instance.EventOwner.Log($"The slot {eventSlot.ActorId} was auto populate by the event with {eventSlot.Villager.Id}.");
            SlotsCandidates[eventSlot.ActorId] = new List<Villager.Villager>() { eventSlot.Villager };

            return failureMissingVillagerForAutoPopulate;
        }



        /// <summary>
        /// Returns true only when the search failed and the slot is required. A failure on an
        /// optional slot and any success both return false.
        /// </summary>
        private bool CheckIfVillagerMissing(bool success, EventSlot eventSlot)
        {
            if (!success)
            {
                if (eventSlot.Optional)
                {
                    TownManager.Instance.EventOwner.Log($"{Id}{GetInstanceID()} event can not find a potential villager for the slot {eventSlot.ActorId} but this slot villager is optional.");
                    return false;
                }


                TownManager.Instance.EventOwner.Log($"Can not trigger {Id}{GetInstanceID()} event because we can not find a potential villager for the slot {eventSlot.ActorId}.");
                return true;
            }


            return false;
        }
    }
}
