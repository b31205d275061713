/*
 * Tests the town's event owner from end to end. Storm builds a regular event in code with one wood
 * condition and one choice. Events puts a deck of such events into a new EventOwner on the town,
 * with royal drawing off, no date or relation events, a draw chance of 1 and a cooldown chance of
 * 0. Each test then changes the town's wood so conditions hold or fail, raises events by drawing
 * or through TryAddUpcomingEvent, and resolves them with Choose(0). It checks the current event,
 * the upcoming queue, the popup and the pause state, and two tests pass the owner through
 * Serialize, a save and Deserialize.
 */
using Kingdom.Run.Couple;
using Kingdom.Run.Resource;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.TownEvent;
using Kingdom.Run.TownEvent.EventCondition;
using Kingdom.Run.TownEvent.EventEffect;
using Kingdom.Run.TownEvent.EventPopup;
using Kingdom.Run.TownEvent.SpecialTrigger;
using Kingdom.Run.Villager;
using Kingdom.Tests.Villager;
using UnityEngine;
using Xunit;
using Event = Kingdom.Run.TownEvent.Event;

namespace Kingdom.Tests.Town
{
    /// <summary>
    /// The town's regular events: drawn from the deck every few days when their conditions hold,
    /// shown in the event popup while time waits, resolved by a choice.
    /// </summary>
    public class EventTests : WorldTest
    {
        private readonly TimeManager time;
        private readonly TownManager town;
        private readonly Resource wood = TownWorld.Resource("Wood");
        /// <summary>
        /// Events reads both of these arrays when it builds its template, so a test that needs
        /// royal or special events must assign them before calling Events.
        /// </summary>
        private RegularEvent[] royalPool = new RegularEvent[0];
        private SpecialEvent[] specialEvents = new SpecialEvent[0];

        public EventTests()
        {
            time = TownWorld.Time(1, 24f);
            town = TownWorld.Town(wood);
            TownWorld.Loader();
            World.Set(town, "<VillagerOwner>k__BackingField", ScriptableObject.CreateInstance<VillagersOwner>());
        }

        /// <summary>
        /// Sets each named field in turn and returns the same object, so a whole event can be built
        /// in one nested expression.
        /// </summary>
        private static T Set<T>(T target, params (string Name, object Value)[] fields)
        {
            foreach ((string name, object value) in fields)
                World.Set(target, name, value);
            return target;
        }

        /// <summary>An event that needs some wood (or less than some) to be drawn; its one choice brings 10 wood.</summary>
        private RegularEvent Storm(string id = "Storm", int woodNeeded = 5, bool inferior = false)
        {
            EventContentLayout layout = new GameObject("Layout").AddComponent<EventContentLayout>();
            Set(layout, ("id", "Default"), ("eventPopupElements", new EventPopupElement[0]));
            // The only choice adds 10 wood, so a town holding 5 wood ends with 15 after choosing
            // it; the tests below check that figure.
            EventChoice choice = Set(new EventChoice(), ("choiceEffects", new EventEffect[] { Set(new IncreaseResourceEventEffect(), ("resourceAmount", new ResourceAmount(wood, 10))) }));
            EventContent content = Set(new EventContent(), ("id", id), ("layout", layout), ("eventChoices", Set(new EventChoices(), ("choices", new[] { choice }))));
            // The single condition needs woodNeeded wood, and with inferior set it holds only
            // while the wood stays below that amount. In the Theory below, 15 wood holds against
            // 16 but not against 15.
            return Set(ScriptableObject.CreateInstance<RegularEvent>(),
                ("conditions", new EventCondition[] { Set(new ResourceEventCondition(), ("resourceNeeded", new ResourceCost(wood, woodNeeded, false)), ("inferior", inferior)) }),
                ("slots", new EventSlot[0]), ("content", content));
        }

        private EventOwner Events(params RegularEvent[] deck) => Events(null, deck);

        private EventOwner Events(EventOwner.EventOwnerSerialized save, params RegularEvent[] deck)
        {
            // With a draw chance of 1 and a cooldown chance of 0, an event whose conditions hold
            // is drawn at the first try once the delay of 3 has passed.
            RegularEventDrawSettings settings = Set(new RegularEventDrawSettings(), ("drawEventDelay", 3), ("drawEventChances", 1f), ("cooldownAfterEvent", 180), ("cooldownChances", 0f));
            EventOwner template = Set(ScriptableObject.CreateInstance<EventOwner>(),
                ("refDeckEventDrawer", Set(new RegularEventDrawer(), ("refPoolEventDrawer", new[] { Set(new RegularEventsPool(), ("name", "Town"), ("poolEvents", deck)) }), ("drawSettings", settings))),
                ("refRoyalEventDrawer", Set(new RoyalEventDrawer(), ("refPoolEventDrawer", new[] { Set(new RegularEventsPool(), ("name", "Royal"), ("poolEvents", royalPool)) }), ("drawSettings", Set(new RegularEventDrawSettings(), ("isDrawingDisabled", true))))),
                ("refCoupleDateEventPicker", Set(new RandomEventPicker(), ("refEventsAvailable", new Event[0]))),
                ("refSocialRelationEventPicker", Set(new RandomEventPicker(), ("refEventsAvailable", new Event[0]))),
                ("refSpecialEventsAvailable", specialEvents));
            // Each call replaces the town's event owner, so the owner built last is the one the
            // run uses; save is null for a new run.
            EventOwner events = ScriptableObject.CreateInstance<EventOwner>();
            World.Set(town, "<EventOwner>k__BackingField", events);
            events.Copy(template);
            events.Init(save);
            return events;
        }

        [Fact]
        public void An_event_is_drawn_when_its_conditions_hold_then_waits_with_time_for_the_choice()
        {
            EventOwner events = Events(Storm());
            TownWorld.StartRun();
            time.Play();

            // The town holds no wood yet, so Storm's need of 5 fails and this first delay passes
            // with no draw.
            World.Step(3, 1f);
            Assert.Null(events.CurrentEvent);
            town.ResourcesOwner.IncreaseResource("Wood", 5);
            World.Step(3, 1f);

            Assert.Equal("Storm", events.CurrentEvent.Id);
            Assert.Equal("Storm", Kingdom.Application.Generic.UILinker.Instance.EventPopup.EventContent.Id);
            Assert.True(time.AvailableSpeedsList.IsPaused);

            events.CurrentEvent.Content.EventChoices.Choose(0);

            // The 5 wood added above plus the choice's 10.
            Assert.Equal(15, town.ResourcesOwner.GetResourceById("Wood").CurrentValue);
            Assert.Null(events.CurrentEvent);
            Assert.False(time.AvailableSpeedsList.IsPaused);
        }
    
        [Theory]
        [InlineData(16, "Flood")]
        [InlineData(15, null)]
        public void An_event_raised_while_another_shows_waits_and_is_checked_again_when_its_turn_comes(int woodBelow, string expected)
        {
            // Storm needs at least 5 wood and Flood needs less than woodBelow; the town holds 5,
            // so both can be queued.
            RegularEvent storm = Storm(), flood = Storm("Flood", woodBelow, inferior: true);
            EventOwner events = Events(storm, flood);
            TownWorld.StartRun();
            town.ResourcesOwner.IncreaseResource("Wood", 5);

            // The first event added becomes current at once, and the second waits in
            // UpcomingEvent.
            Assert.True(events.TryAddUpcomingEvent(events.CopyEvent(storm)));
            Assert.True(events.TryAddUpcomingEvent(events.CopyEvent(flood)));
            Assert.Equal("Storm", events.CurrentEvent.Id);
            Assert.Single(events.UpcomingEvent);

            // The choice raises the wood to 15 and Flood is checked again: 15 is below 16, so
            // Flood shows, but it is not below 15, so nothing shows. Either way the queue ends
            // empty.
            events.CurrentEvent.Content.EventChoices.Choose(0);

            Assert.Equal(expected, events.CurrentEvent?.Id);
            Assert.Empty(events.UpcomingEvent);
        }
    
        [Fact]
        public void A_loaded_run_keeps_the_deck_and_the_days_left_before_the_next_draw()
        {
            EventOwner events = Events(Storm());
            TownWorld.StartRun();
            town.ResourcesOwner.IncreaseResource("Wood", 5);
            time.Play();
            // Two of the three steps of the draw delay pass before the save.
            World.Step(2, 1f);
            time.Play(false);
            EventOwner.EventOwnerSerialized save = TownWorld.SaveAndLoad<EventOwner.EventOwnerSerialized>(events.Serialize());

            TownWorld.Restart();
            EventOwner loaded = Events(save, Storm());
            loaded.Deserialize(save);
            TownWorld.StartRun();
            Assert.Equal(new[] { "Storm" }, loaded.DeckEventDrawer.RegularEventDeck.Select(regularEvent => regularEvent.Id));
            time.Play();
            // One more step completes the delay kept in the save, so Storm is drawn now; a delay
            // restarted at load would need three steps.
            World.Step(1, 1f);

            Assert.Equal("Storm", loaded.CurrentEvent?.Id);
        }

        [Fact]
        public void Time_comes_back_once_an_event_shown_right_after_another_is_resolved()
        {
            RegularEvent storm = Storm(), flood = Storm("Flood", 16, inferior: true);
            EventOwner events = Events(storm, flood);
            TownWorld.StartRun();
            town.ResourcesOwner.IncreaseResource("Wood", 5);
            time.Play();
            events.TryAddUpcomingEvent(events.CopyEvent(storm));
            events.TryAddUpcomingEvent(events.CopyEvent(flood));

            events.CurrentEvent.Content.EventChoices.Choose(0);
            // Storm's choice leaves 15 wood, which is below Flood's 16, so Flood follows at once.
            Assert.Equal("Flood", events.CurrentEvent.Id);
            events.CurrentEvent.Content.EventChoices.Choose(0);

            Assert.Null(events.CurrentEvent);
            Assert.False(time.AvailableSpeedsList.IsPaused);
        }

        [Fact]
        public void A_choice_whose_follow_ups_all_fail_their_checks_ends_the_event()
        {
            RegularEvent storm = Storm();
            EventContent content = World.Get<EventContent>(storm, "content");
            // A follow-up that needs 100 wood cannot pass against the 15 the town holds after the
            // choice.
            EventConditions needsWood = Set(new EventConditions(null), ("refConditions", new EventCondition[] { Set(new ResourceEventCondition(), ("resourceNeeded", new ResourceCost(wood, 100, false))) }));
            EventContent aftermath = Set(new EventContent(), ("id", "Aftermath"), ("layout", World.Get<EventContentLayout>(content, "layout")),
                ("eventChoices", Set(new EventChoices(), ("choices", new EventChoice[0]))), ("refSubCheck", Set(new EventSubCheck(), ("refSubEventConditions", needsWood))));
            // The follow-up is attached to Storm's only choice before the owner is built from the
            // storm.
            Set(World.Get<EventChoice[]>(World.Get<EventChoices>(content, "eventChoices"), "choices")[0], ("choiceSubEvents", new[] { aftermath }));
            EventOwner events = Events(storm);
            TownWorld.StartRun();
            town.ResourcesOwner.IncreaseResource("Wood", 5);
            time.Play();
            events.TryAddUpcomingEvent(events.CopyEvent(storm));

            events.CurrentEvent.Content.EventChoices.Choose(0);

            // Its only follow-up fails, so the event ends instead of showing Aftermath, and time
            // resumes.
            Assert.Null(events.CurrentEvent);
            Assert.False(time.AvailableSpeedsList.IsPaused);
        }

        [Fact]
        public void A_loaded_run_keeps_the_royal_deck()
        {
            // The royal pool holds Crown, so the id added to the save below can be matched when it
            // loads.
            royalPool = new[] { Storm("Crown") };
            EventOwner.EventOwnerSerialized save = TownWorld.SaveAndLoad<EventOwner.EventOwnerSerialized>(Events(Storm()).Serialize());
            // Crown is put straight into the saved royal deck, so the test checks only that
            // loading rebuilds the royal deck from the ids it finds.
            save.RoyalDrawer.Deck.Add("Crown");

            TownWorld.Restart();
            EventOwner loaded = Events(save, Storm());
            loaded.Deserialize(save);

            Assert.Equal(new[] { "Crown" }, loaded.RoyalEventDrawer.RegularEventDeck.Select(regularEvent => regularEvent.Id));
        }

        [Fact]
        public void A_couple_ready_to_marry_after_a_restart_raises_one_wedding()
        {
            Folk.Kingdom();
            // The wedding has no conditions or slots and reuses the Storm content under the id
            // Wedding; both of its trigger's targets are ActorId.None.
            SpecialEvent wedding = Set(ScriptableObject.CreateInstance<SpecialEvent>(), ("conditions", new EventCondition[0]), ("slots", new EventSlot[0]),
                ("content", World.Get<EventContent>(Storm("Wedding"), "content")), ("specialEventTrigger", Set(new HeteroWeddingEventTrigger(), ("femaleActorIdTarget", ActorId.None), ("maleActorIdTarget", ActorId.None))));
            specialEvents = new[] { wedding };
            // An owner is also built before the restart, so any trigger left listening from that
            // run would show up below as a second, queued wedding.
            Events();
            TownWorld.Restart();
            EventOwner events = Events();
            TownWorld.StartRun();

            new PotentialCouple(Folk.Resident("Bob", 30, false), Folk.Resident("Ann")).Marry();

            Assert.Equal("Wedding", events.CurrentEvent?.Id);
            Assert.Empty(events.UpcomingEvent);
            TownWorld.Restart(); // leaves no trigger listening for the next test
        }
    }
}
