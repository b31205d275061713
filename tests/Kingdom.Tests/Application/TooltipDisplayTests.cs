/*
 * Generic tooltips are built in code the way the prefab holds them: parts are children of an
 * inactive root that wakes with a TPGenericTooltip. Displayers point at one tooltip and name the
 * part ids they fill. Pointer events are then sent and the parts' labels read. The cases are the
 * duration selector's arrow and current item, a data client split over four parts, and a trait
 * description shown through a second displayer on the same tooltip. Minimalistic lines with
 * separators and the titled tooltip are covered too.
 */
using System.Collections.Generic;
using System.Linq;
using Kingdom.Application.Generic.SelectIndexPanel;
using Kingdom.Application.Generic.Tooltip;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.Constants;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipPanels;
using Kingdom.Menu.MainMenu;
using Kingdom.Run.Building.BuildingPopup.EffectDataDisplay;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Tests.Building;
using Kingdom.Tests.Villager;
using TMPro;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Kingdom.Tests.Application
{
    /// <summary>
    /// The generic tooltip filled by the game's parts from its clients (the main menu's selectors,
    /// the constant clients set in data), and the titled tooltip.
    /// </summary>
    public class TooltipDisplayTests : WorldTest
    {
        /// <summary>
        /// The event is static and built with no event system, and every handler below gets this
        /// same object.
        /// </summary>
        static readonly PointerEventData Pointer = new PointerEventData(null);

        /// <summary>The generic tooltip prefab: its parts are children, found when it wakes.</summary>
        static TPGenericTooltip Tooltip(params TPGenericTooltipPart[] parts)
        {
            GameObject root = new GameObject("GenericTooltip");
            // The root stays inactive until every part is its child and the tooltip component is
            // added, so it wakes once with all its parts in place.
            root.SetActive(false);
            foreach (TPGenericTooltipPart part in parts)
                part.transform.SetParent(root.transform);
            TPGenericTooltip tooltip = root.AddComponent<TPGenericTooltip>();
            root.SetActive(true);
            return tooltip;
        }

        static T Part<T>(string id, params object[] fields) where T : TPGenericTooltipPart
        {
            T part = AppWorld.Add<T>(fields);
            // The part id is set after Add has already activated the part, and World.Set hands
            // back the part it changed.
            return World.Set(part, "partId", id);
        }

        static TPGenericTooltipDisplayer Displayer(TPGenericTooltip tooltip, params string[] types)
            => AppWorld.Add<TPGenericTooltipDisplayer>("genericTooltip", tooltip, "tooltipTypes", types.ToList());

        [Fact]
        public void TheDurationSelectorsArrowTooltipShowsTheNextDurationAndHidesAtTheLastOne()
        {
            var run = new RunData();
            run.Manager(run.customized, run.hard);
            World.Set(run.shortRun, "tooltipDescriptionTextKey", "Duration_Short");
            World.Set(run.longRun, "tooltipDescriptionTextKey", "Duration_Long");
            // Only the long item gets a maximum, 90, which "{0} years" turns into "90 years". The
            // description keys have no text registered, and the asserts expect the keys
            // themselves.
            World.Set(run.longRun, "maxDuration", 90);
            using var texts = Ui.Texts("MainMenu_RunSettings_DurationTooltip_Years", "{0} years");
            TextMeshProUGUI description = Ui.Text("Description"), value = Ui.Text("Value");
            TPGenericTooltip tooltip = Tooltip(Part<DescriptionGenericTooltipPart>("Description", "label", description), Part<ValueGenericTooltipPart>("Value", "totalValueLabel", value));
            TPGenericTooltipDisplayer current = Displayer(tooltip, "Description", "Value"), right = Displayer(tooltip, "Description", "Value");
            SelectIndexPanelArrowHover nextHover = AppWorld.Add<SelectIndexPanelArrowHover>();
            SelectIndexDisplay display = AppWorld.Add<SelectIndexDisplay>("dots", new SelectIndexDotDisplay[0], "nextArrowButtonHover", nextHover, "previousArrowButtonHover", AppWorld.Add<SelectIndexPanelArrowHover>());
            AppWorld.Add<RunSettingsDurationPanel>("availableDurationItems", run.items.RunDurationSettingsItems, "choiceIndexDisplay", display, "selectedItemText", Ui.Text(),
                "currentItemTextTooltipDisplayer", current, "rightArrowTooltipDisplayer", right);
            World.Step();

            // Hovering the next arrow and then the right displayer shows the duration one step on,
            // the long one.
            nextHover.OnPointerEnter(Pointer);
            right.OnPointerEnter(Pointer);
            Assert.True(tooltip.Displayed);
            Assert.Equal(("Duration_Long", "90 years"), (description.text, value.text));

            // Moving to the long duration leaves no next one, so the tooltip is hidden and its
            // object made inactive.
            display.OnNextArrowButtonClick();
            Assert.False(tooltip.Displayed || tooltip.gameObject.activeSelf);

            // The current item's displayer now describes the long duration, and leaving it hides
            // the tooltip.
            current.OnPointerEnter(Pointer);
            Assert.Equal("Duration_Long", description.text);
            current.OnPointerExit(Pointer);
            Assert.False(tooltip.Displayed);
        }

        [Fact]
        public void EachPartShowsItsShareOfAClientSetInDataAndHidesWhenItHasNone()
        {
            // Sprite.Create keeps only the rect here; the sprite serves as an identity that
            // Assert.Same checks on the banner.
            Sprite warning = Sprite.Create(null, default, default);
            // Importances 0, 1 and 2 set the line layout traced below. The left margin is 42 per
            // level (0, 42, 84), and the maximum font size is 32 for level 0 and 28 for the
            // others.
            var client = AppWorld.Asset<ConstantCompleteVersatileTooltipClient>("description", "A field", "emphasis", "Flooded",
                "computations", new[] { new ImportanceString("Total 12"), new ImportanceString("Farms +10", 1), new ImportanceString("Rain +2", 2) },
                "effects", new EffectsTooltipData[0]);
            TextMeshProUGUI description = Ui.Text("Description"), emphasis = Ui.Text("Emphasis"), linePrefab = Ui.Text("Line");
            Image banner = new GameObject("Banner").AddComponent<Image>(), icon = new GameObject("Icon").AddComponent<Image>();
            ComputationLinesDisplay lines = AppWorld.Add<ComputationLinesDisplay>("valueDetailLabelPrefab", linePrefab);
            // The lines are made inside the display's own transform, so GetComponentsInChildren on
            // it finds them.
            World.Set(lines, "detailLineBox", lines.transform);
            var descriptionPart = Part<DescriptionGenericTooltipPart>("Description", "label", description);
            var computationPart = Part<ComputationGenericTooltipPart>("Computation", "computationLinesDisplay", lines);
            var emphasisPart = Part<EmphasisGenericTooltipPart>("Emphasis", "label", emphasis, "bannerImage", banner, "image", icon, "warningBanner", warning);
            // This part gets no fields and the client has no effects, so it is expected to stay
            // hidden.
            var effectsPart = Part<EffectsGenericTooltipPart>("Effects");
            TPGenericTooltip tooltip = Tooltip(descriptionPart, computationPart, emphasisPart, effectsPart);
            TPGenericTooltipDisplayer displayer = AppWorld.Add<TPGenericTooltipDisplayer>("genericTooltip", tooltip, "scriptableTooltipClient", client,
                "tooltipTypes", new List<string> { "Description", "Computation", "Emphasis", "Effects" });

            displayer.OnPointerEnter(Pointer);

            Assert.True(tooltip.Displayed);
            Assert.Equal("A field", description.text);
            TextMeshProUGUI[] shown = lines.GetComponentsInChildren<TextMeshProUGUI>();
            Assert.Equal(new[] { "Total 12", "Farms +10", "Rain +2" }, shown.Select(line => line.text));
            Assert.Equal(new[] { 0f, 42f, 84f }, shown.Select(line => line.margin.x));
            Assert.Equal(new[] { 32f, 28f, 28f }, shown.Select(line => line.fontSizeMax));
            Assert.Equal("Flooded", emphasis.text);
            Assert.Same(warning, banner.sprite);
            Assert.False(icon.enabled);
            Assert.False(effectsPart.Displayed);

            // The same displayer is hovered again with one line and an empty description. Only the
            // new line is among the active children. The description part hides, while computation
            // and emphasis still show.
            World.Set(client, "computations", new[] { new ImportanceString("Total 3") });
            World.Set(client, "description", "");
            displayer.OnPointerEnter(Pointer);
            Assert.Equal(new[] { "Total 3" }, lines.GetComponentsInChildren<TextMeshProUGUI>().Select(line => line.text));
            Assert.False(descriptionPart.Displayed);
            Assert.True(computationPart.Displayed && emphasisPart.Displayed);
        }

        [Fact]
        public void ADescriptionAskingForTraitsIsShownInATooltipWithoutATraitsPart()
        {
            // The trait key's text takes the trait's name, looked up by its own key, in place of
            // {0}, giving "Gives Brave".
            using var texts = Ui.Texts("WorkerSlot_GivesTrait", "Gives {0}", "Trait_Name_Brave", "Brave");
            TextMeshProUGUI description = Ui.Text("Description");
            TPGenericTooltip tooltip = Tooltip(Part<DescriptionGenericTooltipPart>("Description", "label", description));
            var field = AppWorld.Asset<ConstantCompleteVersatileTooltipClient>("description", "A field");
            // Two displayers share this one tooltip: this one for a data client, and the trait
            // display's for the trait description.
            TPGenericTooltipDisplayer fieldDisplayer = AppWorld.Add<TPGenericTooltipDisplayer>("genericTooltip", tooltip, "scriptableTooltipClient", field, "tooltipTypes", new List<string> { "Description" });
            TraitEffectDataDisplay traitDisplay = AppWorld.Add<TraitEffectDataDisplay>("descriptionLocaKey", "WorkerSlot_GivesTrait", "tooltipDisplayer", Displayer(tooltip, "Description"));
            traitDisplay.ProductionEffectData = new TraitProductionEffectData(1, Folk.Trait("Brave"));
            World.Step();

            // The tooltip is shown and left for the field first, so the trait text below goes into
            // a tooltip another client has already used.
            fieldDisplayer.OnPointerEnter(Pointer);
            fieldDisplayer.OnPointerExit(Pointer);
            // The trait display's displayer is private, so it is read from its field.
            World.Get<TPGenericTooltipDisplayer>(traitDisplay, "tooltipDisplayer").OnPointerEnter(Pointer);

            Assert.True(tooltip.Displayed);
            Assert.Equal("Gives Brave", description.text);
        }

        /// <summary>
        /// Each row gives the keys the client ends with and the order the active children of the
        /// lines box must show, with separators by name.
        /// </summary>
        [Theory]
        [InlineData(new[] { "Line_A" }, new string[0])]
        [InlineData(new[] { "Line_A", "Line_B", "Line_C" }, new[] { "Line_A", "Separator", "Line_B", "Separator", "Line_C" })]
        public void AMinimalisticTooltipPutsSeparatorsBetweenItsLinesOrUsesItsOneLineBoxAlone(string[] keys, string[] order)
        {
            MinimalisticLineBox Box(string name)
            {
                TextMeshProUGUI label = Ui.Text(name + "Label");
                Image icon = new GameObject(name + "Icon").AddComponent<Image>();
                MinimalisticLineBox box = AppWorld.Add<MinimalisticLineBox>("label", label, "icon", icon);
                label.transform.SetParent(box.transform);
                icon.transform.SetParent(box.transform);
                return box;
            }
            MinimalisticLineBox oneLine = Box("OneLine");
            Transform linesBox = new GameObject("Lines").transform;
            var part = Part<MinimalisticGenericTooltipPart>("Minimalistic", "effectsLabelPrefab", Box("Line"), "effectsLabelOneLinePrefab", oneLine,
                "separatorPrefab", new GameObject("Separator").AddComponent<RectTransform>(), "effectLinesBox", linesBox);
            TPGenericTooltip tooltip = Tooltip(part);
            var client = new ConstantMinimalisticTooltipClient();
            World.Set(client, "localizationKeys", new[] { "Line_A", "Line_B", "Line_C" });
            TPGenericTooltipDisplayer displayer = AppWorld.Add<TPGenericTooltipDisplayer>("genericTooltip", tooltip, "constantTooltipClient", client, "tooltipTypes", new List<string> { "Minimalistic" });
            // The first hover fills three lines, and the keys change only afterwards with a
            // refresh. The one-key row therefore checks that those earlier lines do not stay
            // active.
            displayer.OnPointerEnter(Pointer);
            World.Set(client, "localizationKeys", keys);

            client.TriggerRefreshTooltip();

            // Any child without a MinimalisticLineBox counts as a separator.
            string Shown(Transform child) => child.GetComponent<MinimalisticLineBox>() is MinimalisticLineBox box ? World.Get<TextMeshProUGUI>(box, "label").text : "Separator";
            // Only active children are compared. Three lines get two separators, none before or
            // after.
            Assert.Equal(order, Enumerable.Range(0, linesBox.childCount).Select(linesBox.GetChild).Where(child => child.gameObject.activeSelf).Select(Shown));
            // The one-line box is used only for a single key, and then the lines box has no active
            // children.
            Assert.Equal(keys.Length == 1, oneLine.gameObject.activeSelf);
            if (keys.Length == 1)
                Assert.Equal("Line_A", World.Get<TextMeshProUGUI>(oneLine, "label").text);
        }

        [Fact]
        public void ATitledTooltipShowsItsKeysInTheCurrentLanguageAndNothingWithoutADescription()
        {
            TextMeshProUGUI title = Ui.Text("Title"), description = Ui.Text("Description");
            GenericTitledTooltip tooltip = AppWorld.Add<GenericTitledTooltip>("titleText", title, "descriptionText", description);
            GenericTitledTooltipDisplayer displayer = AppWorld.Add<GenericTitledTooltipDisplayer>("titleKeyToDisplay", "Castle_Title", "descriptionKeyToDisplay", "Castle_Description");
            // The texts are registered after the components are made but before the hover, which
            // is when the keys are read.
            using var texts = Ui.Texts("Castle_Title", "The castle", "Castle_Description", "Where the king lives");

            displayer.OnPointerEnter(Pointer);
            Assert.True(tooltip.Displayed);
            Assert.Equal(("The castle", "Where the king lives"), (title.text, description.text));
            displayer.OnPointerExit(Pointer);
            Assert.False(tooltip.gameObject.activeSelf);

            // With an empty description key the tooltip is not shown at all, even though the title
            // key is still set.
            World.Set(displayer, "descriptionKeyToDisplay", string.Empty);
            displayer.OnPointerEnter(Pointer);
            Assert.False(tooltip.Displayed);
        }
    }
}
