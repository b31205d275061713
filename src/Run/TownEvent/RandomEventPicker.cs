/*
 * Picks one event for a given group of villagers from a shuffled list. Init copies each inspector
 * event through EventOwner.CopyEvent into EventsAvailable. TryTriggerRandomEvent then shuffles
 * that list and assigns villager j to the slot whose ActorId value is j. It queues the first event
 * whose slots accept their villagers and whose own trigger check passes.
 */
using Framework;
using Framework.Save;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using System;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.TownEvent
{
    /// <summary>
    /// this is a object that can contain Events and tries to launch one for castle couples.
    /// </summary>
    [Serializable]
    public class RandomEventPicker
    {
        #region Properties

        public Event[] EventsAvailable
        {
            get;
            protected set;
        }

        protected EventOwner EventOwner => TPSingleton<TownManager>.Instance.EventOwner;

        #endregion

        #region Inspector Fields

        [SerializeField, Tooltip("Choose a random event in this list when an external action trigger it.")]
        private Event[] refEventsAvailable;

        #endregion

        #region Class Methods

        /// <summary>
        /// Because the events are copies, later ChangeVillager calls leave the inspector assets
        /// unchanged.
        /// </summary>
        public virtual void Init(ISerializedData serializedData = null)
        {
            EventsAvailable = new Event[refEventsAvailable.Length];

            for (int i = 0; i < refEventsAvailable.Length; i++)
            {
                Event eventCopy = EventOwner.CopyEvent(refEventsAvailable[i]);
                EventsAvailable[i] = eventCopy;
            }

            // An empty list is only logged. TryTriggerRandomEvent then refuses every call.
            if (EventsAvailable.IsNullOrEmpty())
            {
                EventOwner.LogError($"{EventOwner.name} RandomEventPicker has an empty event list.");
            }
        }

        public virtual bool TryTriggerRandomEvent(params Villager.Villager[] villagers)
        {
            if (villagers == null || villagers.Length == 0)
            {
                EventOwner.LogError($"{EventOwner.name} RandomEventPicker tried to trigger an event with an invalid couple.");
                return false;
            }
            if (EventsAvailable.IsNullOrEmpty())
            {
                EventOwner.LogError($"{EventOwner.name} RandomEventPicker tried to trigger an event but the event list is empty.");
                return false;
            }

            // Shuffles in place, so the new order carries over to the next call.
            TPHelpers.Shuffle(EventsAvailable);

            // look for the first event that we can trigger with the couple
            for (int i = 0; i < EventsAvailable.Length; i++)
            {
                bool allPlaced = true;
                // The villager index maps straight to ActorId: with two villagers, villagers[0]
                // goes to slot (ActorId)0 and villagers[1] to (ActorId)1. A villager whose slot
                // the event lacks is skipped and does not block the event.
                for(int j = 0; j<villagers.Length; j++)
                {
                    if (EventsAvailable[i].Slots.ContainsKey((ActorId)j) && EventsAvailable[i].Slots[(ActorId)j].CanPopulate(villagers[j]))
                    {
                        // The slot is filled as soon as it accepts, before the rest of the event
                        // is known to fit.
                        EventsAvailable[i].Slots[(ActorId)j].ChangeVillager(villagers[j]);
                    }
                    else if (EventsAvailable[i].Slots.ContainsKey((ActorId)j))
                    {
                        allPlaced = false;
                    }
                }

                if (allPlaced && EventsAvailable[i].CanTriggerEvent())
                {
                    EventOwner.Log($"{EventOwner.name} RandomEventPicker draws an event {EventsAvailable[i].Id}");
                    // Queues the instance held in EventsAvailable itself and returns the result of
                    // that call.
                    return EventOwner.TryAddUpcomingEvent(EventsAvailable[i]);
                }
            }

            EventOwner.LogError($"{EventOwner.name} RandomEventPicker tried to trigger an event but can not find any " +
                $"event we can trigger in the available list.");
            return false;
        }

        #endregion
    }
}
