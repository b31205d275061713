/*
 * Manages the run's town events: it holds the drawers and pickers that produce events, keeps
 * per-run copies of the special events, and decides which event the event popup shows. New events
 * enter through TryAddUpcomingEvent, which either shows one at once as CurrentEvent or queues it.
 * ResolveCurrentEvent then moves on to the next queued event that still qualifies, and when none
 * is left it closes the popup and restores time. TriggerEvent pauses time and remembers whether
 * the game was already paused, so RestoreTimeAfterLastEventClosed can put it back. Init must run
 * before any event is added, and events stay blocked until the scene loader reports that the run
 * has started. Static debug commands and flags let the dev console force events with random
 * villagers or turn events off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Town;
using Kingdom.Run.Timing;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using TPLib.Log;
using UnityEngine;
using UnityEngine.Serialization;
namespace Kingdom.Run.TownEvent
{
    [CreateAssetMenu(fileName = "EventOwner 01", menuName = "Kingdom/Event/EventOwner")]
    public class EventOwner : Owner, ISerializable
    {
        /// <summary>
        /// Reference drawers and pickers; Copy shares them with the copied owner, and Init
        /// initialises each from the same save data.
        /// </summary>
        [SerializeField] RegularEventDrawer refDeckEventDrawer;
        [SerializeField, FormerlySerializedAs("royalEventDrawer")] RoyalEventDrawer refRoyalEventDrawer;
        [SerializeField] RandomEventPicker refCoupleDateEventPicker;
        [SerializeField] RandomEventPicker refSocialRelationEventPicker;
        /// <summary>
        /// Reference special events; Init turns each into a listening copy stored in SpecialEvents.
        /// </summary>
        [SerializeField, FormerlySerializedAs("specialEventsAvailable")] SpecialEvent[] refSpecialEventsAvailable;

        /// <summary>
        /// Static events, so subscribers hear every owner; the empty delegates let them be raised
        /// without a null check.
        /// </summary>
        public static event Action<Event> OnEventTriggered = delegate { };
        public static event Action<bool> OnCanForcePopulateChanged = delegate { };

        /// <summary>
        /// Static flag shared by all owners; it is set through CanForcePopulate so that changes
        /// raise OnCanForcePopulateChanged.
        /// </summary>
        static bool canForcePopulate = false;

        /// <summary>
        /// Pause state captured when the event popup first opens; it decides whether time resumes
        /// once the last event closes.
        /// </summary>
        private bool gamePreviouslyPaused = false;

        /// <summary>
        /// False from Init until the scene loader's OnRunStarted fires; while false,
        /// TryAddUpcomingEvent refuses every event.
        /// </summary>
        public bool CanTriggerEvents { get; private set; }
        public Event CurrentEvent { get; private set; }
        public RandomEventPicker CoupleDateEventPicker { get => refCoupleDateEventPicker; }
        public RegularEventDrawer DeckEventDrawer { get => refDeckEventDrawer; }
        public RoyalEventDrawer RoyalEventDrawer { get => refRoyalEventDrawer; }
        public RandomEventPicker SocialRelationEventPicker { get => refSocialRelationEventPicker; }
        public SpecialEvent[] SpecialEvents { get; private set; }
        /// <summary>
        /// Events accepted while another event was showing; ResolveCurrentEvent drains them in
        /// arrival order.
        /// </summary>
        public Queue<Event> UpcomingEvent { get; private set; }


        [DevConsoleCommand("EventCanForcePopulate")]
        public static bool CanForcePopulate
        {
            get => canForcePopulate;
            set
            {
                // Only a real change raises OnCanForcePopulateChanged, so setting the same value
                // twice notifies once.
                if (value != canForcePopulate)
                {
                    canForcePopulate = value;
                    OnCanForcePopulateChanged(canForcePopulate);
                }
            }
        }
        /// <summary>
        /// When true, TryAddUpcomingEvent rejects every event.
        /// </summary>
        [DevConsoleCommand("EventDisabled")]
        public static bool EventDisabled { get; set; } = false;

        #region DEBUG
        /// <summary>
        /// Supplies the ids of the couple date picker's available events as the entries for the
        /// eventId argument of EventTriggerCouple.
        /// </summary>
        public class StringToCoupleEventIdConverter : StringToStringCollectionEntryConverter
        {
            protected override List<string> Entries => new(TPSingleton<TownManager>.Instance.EventOwner.CoupleDateEventPicker.EventsAvailable.Select((Event coupleEvent) => { return coupleEvent.Id; }));
        }
        /// <summary>
        /// Same as above, for the social relation picker and EventTriggerRelation.
        /// </summary>
        public class StringToRelationEventIdConverter : StringToStringCollectionEntryConverter
        {
            protected override List<string> Entries => new(TPSingleton<TownManager>.Instance.EventOwner.SocialRelationEventPicker.EventsAvailable.Select((Event relationEvent) => { return relationEvent.Id; }));
        }

        /// <summary>
        /// Same as above, for the run-time special event copies and EventTriggerSpecial.
        /// </summary>
        public class StringToSpecialEventIdConverter : StringToStringCollectionEntryConverter
        {
            protected override List<string> Entries => new(TPSingleton<TownManager>.Instance.EventOwner.SpecialEvents.Select((SpecialEvent specialEvent) => { return specialEvent.Id; }));
        }

        /// <summary>
        /// Looks up the couple event by id among the picker's reference events; an unknown id
        /// reaches DBG_TriggerEvent as null and is reported there.
        /// </summary>
        [DevConsoleCommand("EventTriggerCouple", Options = DevConsoleCommandOptions.OnlyInRun)]
        public static void DBG_EventTriggerCouple([StringConverter(typeof(StringToCoupleEventIdConverter))] string eventId, bool force = false)
        {
            Event targetEvent = Array.Find(TPSingleton<TownManager>.Instance.EventOwner.CoupleDateEventPicker.EventsAvailable, (coupleEvent) => { return coupleEvent.Id == eventId; });
            DBG_TriggerEvent(eventId, targetEvent, force);
        }

        [DevConsoleCommand("EventTriggerRelation", Options = DevConsoleCommandOptions.OnlyInRun)]
        public static void DBG_EventTriggerRelation([StringConverter(typeof(StringToRelationEventIdConverter))] string eventId, bool force = false)
        {
            Event targetEvent = Array.Find(TPSingleton<TownManager>.Instance.EventOwner.SocialRelationEventPicker.EventsAvailable, (relationEvent) => { return relationEvent.Id == eventId; });
            DBG_TriggerEvent(eventId, targetEvent, force);
        }

        /// <summary>
        /// Unlike the couple and relation commands, force defaults to true here, so special events
        /// skip their trigger conditions unless false is passed.
        /// </summary>
        [DevConsoleCommand("EventTriggerSpecial", Options = DevConsoleCommandOptions.OnlyInRun)]
        public static void DBG_EventTriggerSpecial([StringConverter(typeof(StringToSpecialEventIdConverter))] string eventId, bool force = true)
        {
            Event targetEvent = Array.Find(TPSingleton<TownManager>.Instance.EventOwner.SpecialEvents, (specialEvent) => { return specialEvent.Id == eventId; });
            DBG_TriggerEvent(eventId, targetEvent, force);
        }

        /// <summary>
        /// Shared debug path. With force, it turns on CanForcePopulate and creates adult villagers
        /// when the event has more slots than there are living villagers. It then queues a fresh
        /// copy of the event through the normal entry point.
        /// </summary>
        public static void DBG_TriggerEvent(string eventId, Event targetEvent, bool force)
        {
            if (targetEvent == null)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsoleError("The event " + eventId + " does not exist.");
                return;
            }
            if (force && !EventOwner.CanForcePopulate)
            {
                EventOwner.CanForcePopulate = true;
            }
            if (force && TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count < targetEvent.RefSlots.Length)
            {
                Run.Villager.VillagersOwner.DBG_CreateAdult(targetEvent.Slots.Count - TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count);
            }
            // Copies the reference event, so the populate and trigger calls act on a new instance
            // rather than on the asset found in the list.
            targetEvent = TPSingleton<TownManager>.Instance.EventOwner.CopyEvent(targetEvent);
            TPSingleton<TownManager>.Instance.EventOwner.TryAddUpcomingEvent(targetEvent, force);
            // Raises the notification again even when the flag was already on, so listeners hear
            // about every forced debug trigger.
            if (EventOwner.CanForcePopulate)
            {
                OnCanForcePopulateChanged?.Invoke(EventOwner.CanForcePopulate);
            }
        }
        #endregion

        /// <summary>
        /// Makes this owner a renamed clone of another: the name gets this instance's id appended,
        /// and the drawer, picker and special event references are shared, not duplicated.
        /// ownerToCopy must be an EventOwner; for any other Owner the cast yields null and the
        /// field reads throw.
        /// </summary>
        public override void Copy(Owner ownerToCopy)
        {
            base.Copy(ownerToCopy);
            EventOwner eventOwnerToCopy = ownerToCopy as EventOwner;
            name = eventOwnerToCopy.name + GetInstanceID().ToString();
            refDeckEventDrawer = eventOwnerToCopy.refDeckEventDrawer;
            refRoyalEventDrawer = eventOwnerToCopy.refRoyalEventDrawer;
            refSpecialEventsAvailable = eventOwnerToCopy.refSpecialEventsAvailable;
            refCoupleDateEventPicker = eventOwnerToCopy.refCoupleDateEventPicker;
            refSocialRelationEventPicker = eventOwnerToCopy.refSocialRelationEventPicker;
        }

        /// <summary>
        /// Builds a run-time instance of a reference event: CreateInstance makes the object, Copy
        /// fills it from the reference, and Init runs last, after the data is in place.
        /// </summary>
        public Event CopyEvent(Event eventRef)
        {
            Event newEvent = eventRef.CreateInstance();
            newEvent.Copy(eventRef);
            newEvent.Init();

            return newEvent;
        }

        /// <summary>
        /// Resets state for a new run or a loaded save. The same serializedData goes to every
        /// drawer and picker, and each special event is copied and starts listening. The queue and
        /// current event are then cleared, and events stay blocked until OnRunStarted.
        /// CheckOnRestart removes the subscriptions added here.
        /// </summary>
        public override void Init(ISerializedData serializedData = null)
        {
            base.Init(serializedData);

            CanTriggerEvents = false;

            DeckEventDrawer.Init(serializedData);
            RoyalEventDrawer.Init(serializedData);
            CoupleDateEventPicker.Init(serializedData);
            SocialRelationEventPicker.Init(serializedData);

            SpecialEvents = new SpecialEvent[refSpecialEventsAvailable.Length];
            for (int i = 0; i < refSpecialEventsAvailable.Length; i++)
            {
                SpecialEvent specialEvent = CopyEvent(refSpecialEventsAvailable[i]) as SpecialEvent;
                specialEvent.StartListen();
                SpecialEvents[i] = specialEvent;
            }

            UpcomingEvent = new Queue<Event>();
            CurrentEvent = null;

            SceneLoader.Instance.OnRestart += CheckOnRestart;
            SceneLoader.Instance.OnRunStarted += SetCanTriggerEvents;
        }
        /// <summary>
        /// Moves to the next event after the current one closes. Queued events without WasForced
        /// are checked again and repopulated when dequeued, since they were populated at queue
        /// time; those that no longer pass are dropped. Events with WasForced skip both the check
        /// and Populate, and keep the villagers they were given.
        /// </summary>
        public void ResolveCurrentEvent()
        {
            if (UpcomingEvent.Count > 0)
            {
                while (UpcomingEvent.Count > 0)
                {
                    CurrentEvent = UpcomingEvent.Dequeue();
                    if (CurrentEvent.WasForced || CurrentEvent.CanTriggerEvent())
                    {
                        if (!CurrentEvent.WasForced)
                        {
                            CurrentEvent.Populate();
                        }
                        TriggerEvent(CurrentEvent);
                        break;
                    }
                    else
                    {
                        CurrentEvent = null;
                    }
                }
            }
            else
            {
                CurrentEvent = null;
            }

            // With nothing left, the popup is emptied and closed, and time is restored only once
            // the popup reports itself closed.
            if (CurrentEvent == null)
            {
                UILinker.Instance.EventPopup.ChangeContent(null);
                UILinker.Instance.EventPopup.Close();

                if (!UILinker.Instance.EventPopup.IsOpened)
                {
                    RestoreTimeAfterLastEventClosed();
                }
            }
        }
        /// <summary>
        /// Returns to the default speed, then resumes time unless the game was paused before the
        /// first event popup opened.
        /// </summary>
        public void RestoreTimeAfterLastEventClosed()
        {
            TimeManager.Instance.ChangeSpeed(TimeManager.Instance.AvailableSpeedsList.DefaultSpeedId, false);
            TimeManager.Instance.Play(!gamePreviouslyPaused);
        }

        /// <summary>
        /// Shows an event: it closes the villager popup, fills and opens the event popup, pauses
        /// time and raises OnEventTriggered. It does not set CurrentEvent; callers do that first.
        /// </summary>
        public void TriggerEvent(Event eventToTrigger)
        {
            TownManager.Instance.EventOwner.Log($"{eventToTrigger.Id}{eventToTrigger.GetInstanceID()} event is triggered!", CLogLevel.Verbose);
            if (UILinker.Instance.VillagerPopup.IsOpened)
            {
                UILinker.Instance.VillagerPopup.Close();
            }
            bool eventPopupWasOpened = UILinker.Instance.EventPopup.IsOpened;
            eventToTrigger.Content.ShowContent();
            UILinker.Instance.EventPopup.Open();

            // Read before pausing; reading it after Play(false) would always report paused and
            // time would never resume.
            // A follow-up event keeps the state recorded when the popup first opened.
            if (!eventPopupWasOpened)
            {
                gamePreviouslyPaused = TimeManager.Instance.AvailableSpeedsList.IsPaused;
            }
            TimeManager.Instance.Play(false);

            OnEventTriggered(eventToTrigger);
        }

        /// <summary>
        /// Entry point for new events. It rejects them while the run UI is hidden, while events are
        /// disabled, or before the run has started. Without canForce, the event must pass
        /// CanTriggerEvent and is then populated. With canForce, the conditions are skipped. An
        /// accepted event is shown at once if nothing is showing and queued otherwise; the return
        /// value tells whether it was accepted.
        /// </summary>
        public bool TryAddUpcomingEvent(Event newEvent, bool canForce = false)
        {
            if (RunUIDisplayer.DebugIsRunUIHidden)
            {
                Log($"{newEvent.Id}{newEvent.GetInstanceID()} event was canceled because the Run UI is currently hidden.");
                return false;
            }

            if (EventDisabled || !CanTriggerEvents)
            {
                Log($"{newEvent.Id}{newEvent.GetInstanceID()} event was canceled because EventDisabled is enabled.");
                return false;
            }

            if (!canForce)
            {
                Log($"Try to trigger {newEvent.Id}{newEvent.GetInstanceID()} event.", CLogLevel.Verbose);
                if (!newEvent.CanTriggerEvent())
                {
                    Log($"The event {newEvent.Id}{newEvent.GetInstanceID()} can not be triggered.", CLogLevel.Verbose);
                    return false;
                }

                newEvent.Populate();
            }
            else if (CanForcePopulate && TownManager.Instance.VillagerOwner.LivingVillagers.Count >= newEvent.Slots.Count)
            {
                // Shuffles a copy of the living villagers, so the owner's own list is not
                // reordered, then takes the first Slots.Count of them. Example: 5 villagers and 2
                // slots give 2 distinct random villagers, in slot order.
                Run.Villager.Villager[] newVillagersSlots = new Run.Villager.Villager[newEvent.Slots.Count];
                List<Run.Villager.Villager> copiedVillagers = new List<Run.Villager.Villager>(TownManager.Instance.VillagerOwner.LivingVillagers);
                copiedVillagers.Shuffle();
                for (int i = 0; i < newEvent.Slots.Count; i++)
                {
                    newVillagersSlots[i] = copiedVillagers[i];
                }
                newEvent.ForcePopulate(newVillagersSlots);
                Log($"The event {newEvent.Id}{newEvent.GetInstanceID()} was force triggered with some random villagers.", CLogLevel.Verbose);
            }

            if (CurrentEvent == null)
            {
                CurrentEvent = newEvent;
                TriggerEvent(CurrentEvent);
            }
            else
            {
                Log($"The event {newEvent.Id}{newEvent.GetInstanceID()} was added to the queue.", CLogLevel.Verbose);
                UpcomingEvent.Enqueue(newEvent);
            }

            return true;
        }

        /// <summary>
        /// Removes both subscriptions added in Init, this handler included, the first time a
        /// restart is reported.
        /// </summary>
        protected virtual void CheckOnRestart()
        {
            SceneLoader.Instance.OnRestart -= CheckOnRestart;
            SceneLoader.Instance.OnRunStarted -= SetCanTriggerEvents;
        }
        protected void SetCanTriggerEvents()
        {
            CanTriggerEvents = true;
        }

        #region Serialization
        /// <summary>
        /// Restores only the deck and royal drawers; the pickers and special events are not part of
        /// this data. serializedData must be an EventOwnerSerialized.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            EventOwnerSerialized currentData = serializedData as EventOwnerSerialized;
            DeckEventDrawer.Deserialize(currentData.DeckDrawer);
            RoyalEventDrawer.Deserialize(currentData.RoyalDrawer);
        }

        /// <summary>
        /// Both drawer states are stored as RegularEventDrawer.EventDrawerSerialized, the form that
        /// Deserialize hands back to each drawer.
        /// </summary>
        public ISerializedData Serialize()
        {
            return new EventOwnerSerialized()
            {
                DeckDrawer = DeckEventDrawer.Serialize() as RegularEventDrawer.EventDrawerSerialized,
                RoyalDrawer = RoyalEventDrawer.Serialize() as RegularEventDrawer.EventDrawerSerialized,
            };
        }

        public class EventOwnerSerialized : ISerializedData
        {
            public RegularEventDrawer.EventDrawerSerialized DeckDrawer { get; set; }
            public RegularEventDrawer.EventDrawerSerialized RoyalDrawer { get; set; }
        }
        #endregion
    }
}
