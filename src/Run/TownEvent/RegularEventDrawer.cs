/*
 * Draws random regular events over in-game days from a deck built from inspector pools. Without a
 * save, Init fills RegularEventDeck with copies of every pool's events, and it subscribes
 * CheckDrawToday to TimeManager's day notifications. Each notification counts down a draw timer, a
 * deck-reset timer and a cooldown. When the draw timer runs out, a roll against DrawChances may
 * queue the first triggerable card; that lowers the odds for a cooldown and refills any pool left
 * with no card in the deck. Serialize and Deserialize store the timers, the chances and the deck
 * as event ids.
 */
using Framework;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.TownEvent
{
    [Serializable]
    public class RegularEventDrawer : ISerializable
    {
        /// <summary>
        /// Supplies the accepted ids for the StringConverter on DBG_EventTriggerRegular's eventId.
        /// It reads them from the TownManager's DeckEventDrawer, not from this instance.
        /// </summary>
        public class StringToRegularEventIdConverter : StringToStringCollectionEntryConverter
        {
            /// <summary>
            /// Returns the list of Ids of the event available in the TownManager RegularEventDrawer.
            /// </summary>
            protected override List<string> Entries => 
                new List<string>(TPSingleton<TownManager>.Instance.EventOwner.DeckEventDrawer.RegularEventsAvailable.Select(regularEvent => regularEvent.Id));
        }

        /// <summary>
        /// Save snapshot of the draw state. Deck keeps the current card order as event ids.
        /// </summary>
        public class EventDrawerSerialized : ISerializedData
        {
            
            public float Chances { get; set; }
            public int DaysCooldown { get; set; }
            public int DaysDraw { get; set; }
            public int DaysReset { get; set; }
            public List<string> Deck {get ;set; }
        }

        #region Properties

        public RegularEventsPool[] PoolEventDrawer => refPoolEventDrawer;

        public RegularEvent[] RegularEventsAvailable 
        { 
            get; 
            protected set; 
        }

        /// <summary>
        /// Working deck of copied events, taken in order by DrawRegularEvent and refilled per pool.
        /// </summary>
        public List<RegularEvent> RegularEventDeck { get; protected set; }

        protected RegularEventDrawSettings DrawSettings => drawSettings;

        /// <summary>
        /// Probability for the next roll: DrawEventChances normally, CooldownChances after a
        /// successful draw until the cooldown runs out.
        /// </summary>
        protected float DrawChances { get; set; }

        protected EventOwner EventOwner => TPSingleton<TownManager>.Instance.EventOwner;

        /// <summary>
        /// Days left in the cooldown after a draw. At 0 no cooldown is active and the counter is
        /// not decremented.
        /// </summary>
        protected int RemainingDaysCooldown { get; set; }

        /// <summary>
        /// Days until the next roll. It can go below zero when several days pass at once, and that
        /// overshoot is kept when DrawEventDelay is added back.
        /// </summary>
        protected int RemainingDaysDraw { get; set; }

        /// <summary>
        /// Days until the deck is rebuilt from all pools. It is only counted while above zero.
        /// </summary>
        protected int RemainingDaysReset { get; set; }

        #endregion

        #region Inspector Fields

        [SerializeField]
        private RegularEventsPool[] refPoolEventDrawer;

        [SerializeField]
        private RegularEventDrawSettings drawSettings;

        #endregion

        #region Class Methods

        /// <summary>
        /// Without a save, the settings and deck start fresh; with one, the deck and counters are
        /// left as they are, for example as restored by Deserialize. Drawing starts only if the
        /// flattened pools hold at least one event.
        /// </summary>
        public virtual void Init(ISerializedData drawerSave = null)
        {
            if(drawerSave==null)// no backup, from inspector input initialize 
            {
                InitDrawSettings();
                CheckPoolsInDeck();
            }

            RegularEventsAvailable = GetPoolsInArray();

            if (RegularEventsAvailable == null || RegularEventsAvailable.Length == 0)
            {
                EventOwner.LogError("The " + GetType().Name + " does not have any event to draw, abort initialization.");
                return;
            }

            if (DrawSettings.IsDrawingDisabled == false)
            {
                StartDrawing();
            }
            else
            {
                EventOwner.LogWarning("The " + GetType().Name + " drawing system was entirely disabled in the RegularEventDrawSettings.");
            }
        }

        public void ShuffleRegularDeck()
        {
            TPHelpers.Shuffle(RegularEventDeck);

            EventOwner.Log("Shuffle the " + GetType().Name + " event deck.");
        }

        /// <summary>
        /// Drops every remaining card, including cards from pools that still had some, then deals a
        /// full copy of each pool again.
        /// </summary>
        public void ResetDeck()
        {
            EventOwner.Log("Reset deck " + this);
            RegularEventDeck.Clear();
            ShufflePoolsInDeck();
        }

        /// <summary>
        /// Flattens the pools in order without copying events. Pools of 3 and 2 events give an
        /// array of 5, with the first pool at indices 0 to 2.
        /// </summary>
        public RegularEvent[] GetPoolsInArray()
        {
            int poolIndex = 0;

            int totalEventCount = 0;
            for (int i = 0; i < refPoolEventDrawer.Length; i++)
            {
                totalEventCount += refPoolEventDrawer[i].PoolEvents.Length;
            }

            RegularEvent[] regularEvents = new RegularEvent[totalEventCount];
            for (int i = 0; i < refPoolEventDrawer.Length; i++)
            {
                for (int j = 0; j < refPoolEventDrawer[i].PoolEvents.Length; j++)
                {
                    regularEvents[poolIndex] = refPoolEventDrawer[i].PoolEvents[j];
                    poolIndex++;
                }
            }

            return regularEvents;
        }

        public void ShufflePoolsInDeck()
        {
            for (int i = 0; i < refPoolEventDrawer.Length; i++)
            {
                ShuffleSpecificPoolInDeck(refPoolEventDrawer[i]);
            }
        }

        /// <summary>
        /// Adds fresh copies of the whole pool, then shuffles the entire deck, so cards already
        /// there change position too.
        /// </summary>
        public void ShuffleSpecificPoolInDeck(RegularEventsPool pool)
        {
            for (int i = 0; i < pool.PoolEvents.Length; i++)
            {
                RegularEventDeck.Add(EventOwner.CopyEvent(pool.PoolEvents[i]) as RegularEvent);
            }

            ShuffleRegularDeck();
        }

        /// <summary>
        /// Refills only pools that have no card left; a pool counts as present when any deck card
        /// shares an Id with any of its events. On a fresh, empty deck every pool is dealt in.
        /// </summary>
        public void CheckPoolsInDeck()
        {
            for (int i = 0; i < refPoolEventDrawer.Length; i++)
            {
                bool isFound = false;

                for (int j = 0; j < refPoolEventDrawer[i].PoolEvents.Length; j++)
                {
                    for (int k = 0; k < RegularEventDeck.Count; k++)
                    {
                        if (RegularEventDeck[k].Id == refPoolEventDrawer[i].PoolEvents[j].Id)
                        {
                            EventOwner.Log(this + " has events from pool " + refPoolEventDrawer[i].Name);
                            isFound = true;
                            break;
                        }
                    }

                    if (isFound)
                    { break; }
                }

                if (!isFound)
                {
                    EventOwner.Log(this + " has no event from pool " + refPoolEventDrawer[i].Name + ", reshuffle");
                    ShuffleSpecificPoolInDeck(refPoolEventDrawer[i]);
                }
            }

            EventOwner.Log(this + " deck count " + RegularEventDeck.Count);
        }

        #endregion

        #region Handled Methods

        /// <summary>
        /// daysPassed can be more than 1, so each counter drops by the whole amount. With 5
        /// cooldown days left and 7 passing, the counter reaches -2, which restores
        /// DrawEventChances and clamps the counter to 0.
        /// </summary>
        protected virtual void CheckDrawToday(int daysPassed)
        {
            if (RemainingDaysCooldown > 0)
            {
                RemainingDaysCooldown -= daysPassed;
  
                if (RemainingDaysCooldown <= 0)
                {
                    DrawChances = drawSettings.DrawEventChances;
                    RemainingDaysCooldown = 0;
                }
            }

            RemainingDaysDraw -= daysPassed;

            // The reset runs before the roll, so a deck rebuilt today can be drawn from in the
            // same call.
            if (RemainingDaysReset>0)
            {
                RemainingDaysReset -= daysPassed;
                if(RemainingDaysReset<= 0)
                {
                    ResetDeck();
                    RemainingDaysReset = drawSettings.DrawResetDelay;
                }
            }

            // With 2 days left and 3 passing, the timer reaches -1: the roll happens once, and
            // adding a 30-day delay leaves 29.
            if (RemainingDaysDraw <= 0)
            {
                EventOwner.Log($"{GetType().Name} Trying to draw an event (chances = {Mathf.RoundToInt(DrawChances * 100)}%)...");

                float drawResult = UnityEngine.Random.Range(0f, 1f);
                // Succeeds when the roll is below DrawChances: at 0.75 about three rolls in four
                // succeed, and at 0 none do.
                if (drawResult < DrawChances)
                {
                    EventOwner.Log($"Result = {drawResult} => Succeed!");
                    DrawRegularEvent();
                }
                else
                {
                    EventOwner.Log($"Result = {drawResult} => Failed!");
                }

                RemainingDaysDraw += drawSettings.DrawEventDelay;
            }
        }

        /// <summary>
        /// Takes the first card, in deck order, whose CanTriggerEvent passes.
        /// </summary>
        protected virtual void DrawRegularEvent()
        {
            for (int i = 0; i < RegularEventDeck.Count; i++)
            {
                EventOwner.Log($"{GetType().Name} check event {RegularEventDeck[i].Id}", CLogLevel.VERBOSE);
                if (RegularEventDeck[i].CanTriggerEvent())
                {
                    // The deck card is already a copy. A second copy is queued, so the queued
                    // event is a different object from the card removed below.
                    RegularEvent eventCopy = EventOwner.CopyEvent(RegularEventDeck[i]) as RegularEvent;
                    EventOwner.Log($"{GetType().Name} launch event {eventCopy.Id}", CLogLevel.VERBOSE);
                    EventOwner.TryAddUpcomingEvent(eventCopy);
                    // A drawn event switches to the cooldown odds and restarts both the cooldown
                    // timer and the reset timer.
                    DrawChances = drawSettings.CooldownChances;
                    RemainingDaysCooldown = drawSettings.CooldownAfterEvent;
                    RemainingDaysReset = drawSettings.DrawResetDelay;
                    RegularEventDeck.RemoveAt(i);
                    // Runs after RemoveAt, so taking a pool's last card deals that pool back in.
                    CheckPoolsInDeck();
                    return;
                }
            }

            // When no card can trigger, the odds go back to DrawEventChances, even during a
            // cooldown.
            DrawChances = drawSettings.DrawEventChances;
        }

        /// <summary>
        /// The deck starts empty here; CheckPoolsInDeck in Init fills it.
        /// </summary>
        protected virtual void InitDrawSettings()
        {
            RegularEventDeck = new List<RegularEvent>();
            ShuffleRegularDeck();

            DrawChances = drawSettings.DrawEventChances;
            RemainingDaysDraw = drawSettings.DrawEventDelay;
            RemainingDaysReset = drawSettings.DrawResetDelay;
            RemainingDaysCooldown = 0;
        }

        protected virtual void AddCheck()
        {
            TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed += CheckDrawToday;
        }

        protected virtual void RemoveCheck()
        {
            TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed -= CheckDrawToday;
        }

        /// <summary>
        /// Also listens for a scene restart, which drops the day subscription.
        /// </summary>
        protected virtual void StartDrawing()
        {
            EventOwner.Log("The " + GetType().Name + " starts to check for drawing.");
            TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed += CheckDrawToday;

            TPSingleton<SceneLoader>.Instance.OnRestart += CheckOnRestart;
        }

        protected virtual void StopDrawing()
        {
            EventOwner.Log("The " + GetType().Name + " stops to check for drawing.");
            RemoveCheck();
            TPSingleton<SceneLoader>.Instance.OnRestart -= CheckOnRestart;
        }

        /// <summary>
        /// Unsubscribes itself first, so it runs at most once per StartDrawing.
        /// </summary>
        private void CheckOnRestart()
        {
            TPSingleton<SceneLoader>.Instance.OnRestart -= CheckOnRestart;
            RemoveCheck();
        }

        #endregion

        #region Dev Console

        [DevConsoleCommand("EventTriggerRegular",
        Options = DevConsoleCommandOptions.EnableService)]
        public static void DBG_EventTriggerRegular([StringConverter(typeof(StringToRegularEventIdConverter))] string eventId, bool force = false)
        {
            // eventToTrigger is null when no available event has that id; it is passed on
            // unchanged together with force.
            RegularEvent eventToTrigger = Array.Find(TPSingleton<TownManager>.Instance.EventOwner.DeckEventDrawer.RegularEventsAvailable,
                regularEvent => regularEvent.Id == eventId);

            EventOwner.DBG_TriggerEvent(eventId, eventToTrigger, force);
        }

        #endregion

        #region Interface ISerializable

        /// <summary>
        /// Ids with no matching available event are dropped silently. RegularEventsAvailable is
        /// built from the pools here if it is not set yet.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            // serializedData must be an EventDrawerSerialized.
            EventDrawerSerialized eventDrawerSerialized = serializedData as EventDrawerSerialized;

            DrawChances = eventDrawerSerialized.Chances;
            RemainingDaysCooldown = eventDrawerSerialized.DaysCooldown;
            RemainingDaysDraw = eventDrawerSerialized.DaysDraw;
            RemainingDaysReset = eventDrawerSerialized.DaysReset;

            // The saved order is kept: ids A, X, B with no event X give the deck A, B.
            RegularEventDeck = new List<RegularEvent>();
            RegularEventsAvailable = RegularEventsAvailable ?? GetPoolsInArray();
            for (int eventIndex = 0; eventIndex < eventDrawerSerialized.Deck.Count; eventIndex++)
            {
                RegularEvent refEvent = Array.Find(RegularEventsAvailable, regularEvent=> regularEvent.Id == eventDrawerSerialized.Deck[eventIndex]);

                if (refEvent != null)
                {
                    RegularEvent refEventCopy = EventOwner.CopyEvent(refEvent) as RegularEvent;
                    RegularEventDeck.Add(refEventCopy);
                }
            }
        }

        /// <summary>
        /// Cards are saved by Id only; Deserialize rebuilds them from RegularEventsAvailable.
        /// </summary>
        public ISerializedData Serialize()
        {
            return new EventDrawerSerialized()
            {
                Chances = DrawChances,
                DaysCooldown = RemainingDaysCooldown,
                DaysDraw = RemainingDaysDraw,
                DaysReset = RemainingDaysReset,
                Deck = RegularEventDeck.Select(regularEvent => regularEvent.Id).ToList()
            };
        }

        #endregion
    }
}
