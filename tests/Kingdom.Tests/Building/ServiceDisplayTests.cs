/*
 * Checks the service displays against a run's services set up through Fixture: a bar over one
 * service, a building bar whose step hovers follow whichever service is selected, and the tooltip.
 * Each test builds a service asset and lets Fixture.Services copy it into the town's owner. It
 * then wires the display's serialized fields through Ui.Display, changes the owner's service and
 * reads what the display shows. Step layouts are checked against a gauge 300 wide, where a step at
 * 30 lands at 90.
 */
using System.Collections.Generic;
using Kingdom.Run.Service;
using Kingdom.Run.Service.Display;
using Kingdom.Tests.Town;
using TPLib;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Kingdom.Tests.Building
{
    public class ServiceDisplayTests : WorldTest
    {
        /// <summary>
        /// Gives a bare RectTransform that is 10 high and width wide. Only the gauge is given a
        /// width, since the expected positions are scaled from its 300.
        /// </summary>
        static RectTransform Rect(string name, float width = 0)
        {
            RectTransform rect = new GameObject(name).AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(width, 10);
            return rect;
        }

        [Fact]
        public void ServiceBar_ShowsOnlyAnActiveService_FillsAndColoursByStep_AndLaysOutItsSteps()
        {
            Service asset = Fixture.Service("Health", 20);
            // Replaces the two steps Fixture.Service gives with three, at 0, 30 and 60. This must
            // come before Fixture.Services, since the owner's Health carries the asset's steps
            // from there.
            World.Set(asset, "serviceSteps", new SortedList<int, ServiceStep> { { 0, new ServiceStep() }, { 30, new ServiceStep() }, { 60, new ServiceStep() } });
            ServicesOwner owner = Fixture.Services(Fixture.Town(), asset);
            Service health = owner.GetServiceById("Health");
            Image bar = new GameObject("Bar").AddComponent<Image>();
            DataColorTable colors = World.Set(ScriptableObject.CreateInstance<DataColorTable>(), "colors", new[] { Color.red, Color.white, Color.green });
            RectTransform parent = Rect("Parent"), sections = Rect("Sections"), displayers = Rect("Displayers");
            // The bar is given only the asset, while the test activates and changes the owner's
            // Health. So what it shows comes from the run's service for that asset.
            Ui.Display<ServiceBarDisplay>(("serviceRef", asset), ("barImage", bar), ("stepColors", colors), ("parent", parent),
                ("sectionPrefab", Rect("Section")), ("sectionParentRect", sections), ("displayerRef", Rect("Displayer")), ("displayerParentRect", displayers),
                ("serviceGaugeDisplayRect", Rect("Gauge", 300)));

            // An inactive service keeps the bar's parent hidden, and activating the service shows
            // it.
            Assert.False(parent.gameObject.activeSelf);
            health.SetActivated(true);
            Assert.True(parent.gameObject.activeSelf);
            // Fill is the value over 100, and the colour is the table entry of the step the value
            // lies in. Value 20 lies in the step from 0, giving 0.2 and red. After +45 the value
            // is 65, past the step at 60, giving 0.65 and green.
            Assert.Equal((0.2f, Color.red), (bar.fillAmount, bar.color));
            owner.ChangeServiceValue("Health", 45, "Church");
            Assert.Equal((0.65f, Color.green), (bar.fillAmount, bar.color));

            // Steps are placed on the 300-wide gauge by their percent: the section for 30 sits at
            // 30% of 300, which is 90.
            Assert.Equal(90f, ((RectTransform)sections.GetChild(0)).anchoredPosition.x);
            var steps = new[] { (RectTransform)displayers.GetChild(0), (RectTransform)displayers.GetChild(1) };
            // Each step displayer starts at its step and spans to the next. The second starts at
            // 90, and the 0–30 and 30–60 spans are each 90 wide.
            Assert.Equal((90f, 90f), (steps[1].anchoredPosition.x, steps[0].sizeDelta.x));
            Assert.Equal(90f, steps[1].sizeDelta.x);
        }

        [Fact]
        public void ServiceBar_LaidOutForMoreSteps_HidesTheExtraSectionsFromTheFront()
        {
            Service asset = Fixture.Service("Health", 20);
            World.Set(asset, "serviceSteps", new SortedList<int, ServiceStep> { { 0, new ServiceStep() }, { 30, new ServiceStep() }, { 60, new ServiceStep() } });
            Fixture.Services(Fixture.Town(), asset);
            RectTransform[] sections = { Rect("S1"), Rect("S2"), Rect("S3"), Rect("S4"), Rect("S5") };
            Ui.Display<ServiceBarDisplay>(("serviceRef", asset), ("barImage", new GameObject("Bar").AddComponent<Image>()), ("parent", Rect("Parent")),
                ("sectionsRect", new List<RectTransform>(sections)), ("displayerRef", Rect("Displayer")), ("displayerParentRect", Rect("Displayers")),
                ("serviceGaugeDisplayRect", Rect("Gauge", 300)));

            // Given five ready sections for a three-step service, the bar keeps the one it needs
            // at the back and hides the four before it. The kept section takes the position 90.
            Assert.Equal(new[] { false, false, false, false, true }, System.Array.ConvertAll(sections, section => section.gameObject.activeSelf));
            Assert.Equal(90f, sections[4].anchoredPosition.x);
        }

        [Fact]
        public void BuildingServiceBar_GivesEachStepHoverItsStep_WhenAServiceOfAnotherStepCountIsSelected()
        {
            Service health = Fixture.Service("Health", 20), faith = Fixture.Service("Faith", 20);
            World.Set(health, "serviceSteps", new SortedList<int, ServiceStep> { { 0, new ServiceStep() }, { 30, new ServiceStep() }, { 60, new ServiceStep() } });
            World.Set(faith, "serviceSteps", new SortedList<int, ServiceStep> { { 0, new ServiceStep() }, { 20, new ServiceStep() }, { 40, new ServiceStep() }, { 60, new ServiceStep() }, { 80, new ServiceStep() } });
            ServicesOwner owner = Fixture.Services(Fixture.Town(), health, faith);
            RectTransform displayer = Rect("Displayer");
            // Gives the displayer template a ServiceStepHover with a tooltip displayer. The
            // displayers the bar lays out then bring the hovers it gathers into the hovers list.
            World.Set(TownWorld.Child<ServiceStepHover>(displayer, "Hover"), "tooltipDisplayer", displayer.gameObject.AddComponent<TPLib.UI.Tooltips.TPGenericTooltipDisplayer>());
            var hovers = new List<ServiceStepHover>();
            BuildingServiceBarDisplay bar = Ui.Display<BuildingServiceBarDisplay>(("serviceIcon", new GameObject("Icon").AddComponent<Image>()),
                ("iconDictionnary", World.Set(ScriptableObject.CreateInstance<DataSpriteDictionary>(), "sprites", new Dictionary<string, Sprite>())), ("linkedStepDisplayers", hovers),
                ("sectionPrefab", Rect("Section")), ("sectionParentRect", Rect("Sections")), ("displayerRef", displayer), ("displayerParentRect", Rect("Displayers")), ("serviceGaugeDisplayRect", Rect("Gauge", 300)));

            // Going from three steps to five and back to three checks that the hovers list grows
            // and shrinks with the selected service rather than keeping a former count.
            foreach (string id in new[] { "Health", "Faith", "Health" })
            {
                Service service = owner.GetServiceById(id);
                bar.ChangeService(service);
                // There is one hover per step but the last: two for Health and four for Faith,
                // each holding the step of the same index.
                Assert.Equal(service.ServiceSteps.Count - 1, hovers.Count);
                for (int i = 0; i < hovers.Count; i++)
                    Assert.Same(service.ServiceSteps.Values[i], World.Get<ServiceStep>(hovers[i], "currentServiceStep"));
            }
        }

        [Fact]
        public void Tooltip_ShowsCompletionInTheStepColour_ListsTheSources_AndFollowsTheService()
        {
            ServicesOwner owner = Fixture.Services(Fixture.Town(), Fixture.Service("Health", 20));
            ServiceTooltip tooltip = Ui.Display<ServiceTooltip>();
            GameObject effects = new GameObject("Effects");
            TMPro.TextMeshProUGUI value = Ui.Text("Value"), sources = Ui.Text("Sources"), effectText = Ui.Text("Effect");
            // Wires the tooltip's text parts and a two-colour table, one colour for each Fixture
            // service step, at 0 and at 50.
            foreach ((string field, object part) in new (string, object)[] { ("titleText", Ui.Text()), ("valueText", value), ("sourceText", sources), ("effectParent", effects),
                ("effectDescriptionText", effectText), ("descriptionText", Ui.Text()), ("serviceStepColors", World.Set(ScriptableObject.CreateInstance<DataColorTable>(), "colors", new[] { Color.red, Color.green })) })
                World.Set(tooltip, field, part);
            // The value line's translation shows the step colour in hex and the value as a
            // percent. Disposing the table at the test's end reloads the game's own texts.
            using var table = Ui.Texts("Service_Tooltip_Value", "<color=#{0}>{1}%");

            tooltip.SetContent(owner.GetServiceById("Health"));
            tooltip.Display();
            Assert.Equal("<color=#FF0000>20%", value.text);
            // With default steps, the effect parent and the effect text stay hidden.
            Assert.False(effects.activeSelf || effectText.gameObject.activeSelf);

            // The tooltip follows the service without another Display. 20 + 36 - 5 is 51, past the
            // step at 50, so the value turns green. Each change is listed after the base by its
            // source name, with its sign.
            owner.ChangeServiceValue("Health", 36, "Church");
            owner.ChangeServiceValue("Health", -5, "Drought");
            Assert.Equal("<color=#00FF00>51%", value.text);
            Assert.Equal("Base : +20%\nChurch : +36%\nDrought : -5%", sources.text);
        }
    }
}
