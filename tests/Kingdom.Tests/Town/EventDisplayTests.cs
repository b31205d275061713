/*
 * Builds an event popup by hand from Unity objects and a layout prefab, then drives it the way the
 * game does. The event owner copies a regular event, its content is shown, and a choice is
 * clicked. After that the test checks the texts and which buttons are active, the resource the
 * choice's effect gives, and that the layout instance is reused. The texts come out as bare
 * localisation keys built from the content ids, which the assertions compare against.
 */
using System.Collections.Generic;
using Kingdom.Application.Generic;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using Kingdom.Run.TownEvent;
using Kingdom.Run.TownEvent.EventCondition;
using Kingdom.Run.TownEvent.EventEffect;
using Kingdom.Run.TownEvent.EventPopup;
using Kingdom.Run.TownEvent.EventTooltip;
using Kingdom.Tests.Application;
using TMPro;
using UnityEngine;
using Xunit;
using Event = Kingdom.Run.TownEvent.Event;

namespace Kingdom.Tests.Town
{
    /// <summary>
    /// The event popup: the event's layout made from its prefab, showing the title, description
    /// and one button a choice; a choice that leads on shows its follow-up in the same layout.
    /// </summary>
    public class EventDisplayTests : WorldTest
    {
        /// <summary>
        /// Adds the text component to the element's own GameObject and returns the element, so the
        /// result can go straight into another World.Set.
        /// </summary>
        static T Text<T>(T element, string field) where T : Component => World.Set(element, field, element.gameObject.AddComponent<TextMeshProUGUI>());

        /// <summary>The layout prefab: title, description and two choice buttons.</summary>
        static EventContentLayout Layout()
        {
            EventContentLayout layout = new GameObject("Layout").AddComponent<EventContentLayout>();
            EventPopupChoices choices = TownWorld.Child<EventPopupChoices>(layout, "Choices");
            // The prefab has two buttons that share one scroll view child. The storm offers only
            // one choice, so the second button can be seen to stay hidden.
            World.Set(choices, "choices", Enumerable.Range(0, 2).Select(i =>
                World.Set(Text(TownWorld.Child<EventPopupChoice>(choices, "Choice" + i), "choiceText"), "eventChoiceTooltipScrollView", TownWorld.Child<EventChoiceTooltipScrollView>(choices, "ScrollView"))).ToArray());
            World.Set(layout, "id", "Default");
            return World.Set(layout, "eventPopupElements", new EventPopupElement[] { Text(TownWorld.Child<EventPopupTitle>(layout, "Title"), "eventTitle"), Text(TownWorld.Child<EventPopupDescription>(layout, "Description"), "eventDescription"), choices });
        }

        /// <summary>
        /// The content id is the suffix of the localisation keys checked below, such as
        /// Event_Title_Storm.
        /// </summary>
        static EventContent Content(string id, EventContentLayout layout, params EventChoice[] choices) =>
            World.Set(World.Set(World.Set(new EventContent(), "id", id), "layout", layout), "eventChoices", World.Set(new EventChoices(), "choices", choices));

        /// <summary>
        /// Includes inactive components, because hidden buttons and texts still have to be found by
        /// index.
        /// </summary>
        static string Shown<T>(EventContentLayout layout, string field, int index = 0) where T : Component => World.Get<TextMeshProUGUI>(layout.GetComponentsInChildren<T>(true)[index], field).text;

        [Fact]
        public void The_popup_shows_the_event_and_its_choices_and_a_choice_leading_on_shows_the_follow_up_in_the_same_layout()
        {
            Resource wood = TownWorld.Resource("Wood");
            TownManager town = TownWorld.Town(wood);
            EventOwner events = ScriptableObject.CreateInstance<EventOwner>();
            World.Set(town, "<EventOwner>k__BackingField", events);
            // With empty actor and key word lists, the formatter has nothing to replace in the
            // keys.
            AppWorld.Add<TextFormattingManager>("textFormatter", AppWorld.Asset<TextFormatter>("actors", new List<TextFormatterActor>(), "keyWords", new TextFormatterKeyWord[0]));
            EventContentLayout prefab = Layout();
            EventChoice shelter = World.Set(new EventChoice(), "choiceEffects", new EventEffect[] { World.Set(new IncreaseResourceEventEffect(), "resourceAmount", new ResourceAmount(wood, 10)) });
            // The one choice both adds 10 wood and leads to a sub-event. That follow-up has no
            // choices of its own and uses the same prefab.
            World.Set(shelter, "choiceSubEvents", new[] { Content("StormAftermath", prefab) });
            RegularEvent storm = World.Set(World.Set(World.Set(ScriptableObject.CreateInstance<RegularEvent>(), "conditions", new EventCondition[0]), "slots", new EventSlot[0]), "content", Content("Storm", prefab, shelter));
            Event shown = events.CopyEvent(storm);
            EventPopup popup = UILinker.Instance.EventPopup;

            shown.Content.ShowContent();

            // Showing the content puts exactly one layout under the popup.
            EventContentLayout layout = Assert.Single(popup.GetComponentsInChildren<EventContentLayout>());
            Assert.Equal("Event_Title_Storm", Shown<EventPopupTitle>(layout, "eventTitle"));
            Assert.Equal("Event_Description_Storm", Shown<EventPopupDescription>(layout, "eventDescription"));
            EventPopupChoice[] buttons = layout.GetComponentsInChildren<EventPopupChoice>(true);
            // Buttons are activated only up to the number of choices, here one of two.
            Assert.Equal(new[] { true, false }, buttons.Select(button => button.gameObject.activeSelf));
            Assert.Equal("Event_Choice_0_Storm", Shown<EventPopupChoice>(layout, "choiceText"));

            // Clicking choice 0 applies its effects first, then moves the popup to the choice's
            // sub-event.
            layout.GetComponentInChildren<EventPopupChoices>().OnChoiceClick(0);

            Assert.Equal(10, town.ResourcesOwner.GetResourceById("Wood").CurrentValue);
            Assert.Equal("StormAftermath", popup.EventContent.Id);
            // The follow-up shares the prefab, so the popup keeps the layout it has and does not
            // make a second one.
            Assert.Same(layout, Assert.Single(popup.GetComponentsInChildren<EventContentLayout>()));
            Assert.Equal("Event_Title_StormAftermath", Shown<EventPopupTitle>(layout, "eventTitle"));
            // The follow-up has no choices, so every button is now hidden.
            Assert.All(buttons, button => Assert.False(button.gameObject.activeSelf));

            // As the event owner does once the event is over: the layout goes.
            popup.ChangeContent(null);
            // Unity removes destroyed objects at the end of a frame, so one step must pass before
            // the layout is seen gone.
            World.Step();
            Assert.Empty(popup.GetComponentsInChildren<EventContentLayout>(true));
        }
    }
}
