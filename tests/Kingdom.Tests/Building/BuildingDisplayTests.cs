/*
 * Checks the building UI components against a fixture town. Ui.Display and World.Set wire each
 * display's serialized fields by name, and World.Get reads them back for the assertions. Each test
 * then changes the model, not the view: it passes days, changes resources, assigns tickets, buys
 * upgrades or lowers satisfaction. It checks that the display follows with no further call, except
 * for the Refresh that comes after ChangeBuilding or ChangeUpgrade. Localized text shows up as its
 * raw key, and colours inside text show up as TextMeshPro `<color=#RRGGBBAA>` tags.
 */
using System.Collections.Generic;
using Kingdom.Run.Building;
using Kingdom.Run.Building.BuildingPopup;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.BuildingUpgrade;
using Kingdom.Run.Building.Display;
using Kingdom.Run.Building.Castle.Satisfaction;
using Kingdom.Run.Building.Castle.Satisfaction.Display;
using Kingdom.Run.Building.Construction.ConstructionPopup;
using Kingdom.Run.Villager.Class;
using Kingdom.Run.Resource.Display.ResourceDisplays;
using TPLib;
using Kingdom.Run.Resource;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = Kingdom.Run.Building.BuildingPopup.BuildingPopupWorkerGauge.ProductionGaugeState;
using BuildingAsset = Kingdom.Run.Building.Building;

namespace Kingdom.Tests.Building
{
    public class BuildingDisplayTests : WorldTest
    {
        /// <summary>
        /// Image is a UI graphic, so its GameObject is created with a RectTransform from the start;
        /// the gauge assertions later read rectTransform.sizeDelta.
        /// </summary>
        static Image Image(string name) => new GameObject(name, typeof(RectTransform)).AddComponent<Image>();

        [Fact]
        public void WorkerGauge_FillsWithTheDays_WarnsWhenTheNeedIsMissing_AndHidesWithoutWorker()
        {
            TownManager town = Fixture.Town();
            Stat farming = Fixture.Stat<FloatStat>("Farming", new Vector2(0, 10));
            // Flour starts at 7 with a cap of 100, and the bakery is given a ResourceAmount of 5
            // Flour. That stock covers the 5 once but not twice, and the later assertions depend
            // on this.
            Resource flour = Fixture.Resource("Flour", 7, 100), bread = Fixture.Resource("Bread", 0, 100);
            BuildingAsset bakery = ProductionTests.Farm(town, farming, bread, new ResourceAmount(flour, 5), flour, bread);
            BuildingSlot slot = bakery.BuildingSlots[0];
            Image gauge = Image("Gauge"), warning = Image("Warning");
            // Two separate sprite instances let Assert.Same tell which one the foreground image
            // ended up with; their content does not matter.
            Sprite legal = Sprite.Create(null, new Rect(), Vector2.zero), warned = Sprite.Create(null, new Rect(), Vector2.zero);
            TextMeshProUGUI time = Ui.Text();
            // Illegal gets its own colour, distinct from Legal and Warning, so a wrong state could
            // not pass the colour assertions by accident.
            BuildingPopupWorkerGauge display = Ui.Display<BuildingPopupWorkerGauge>(("productionGauge", gauge), ("gaugeFGImage", Image("FG")), ("warningIcon", warning), ("productionTimeText", time),
                ("gaugeColors", new Dictionary<State, Color> { { State.Legal, Color.green }, { State.Warning, Color.red }, { State.Illegal, Color.white } }),
                ("gaugeFGSprites", new Dictionary<State, Sprite> { { State.Legal, legal }, { State.Warning, warned }, { State.Illegal, legal } }));

            // The worker starts with Farming at 0. The villager is placed in the slot before the
            // display is bound, so the first read of the slot already finds a worker.
            slot.ChangeVillager(Fixture.Worker("Ann", Fixture.Start(farming, 0)));
            display.ChangeBuildingSlot(slot);
            Fixture.PassDays(15);
            // After 15 days the gauge width is 143 and the time text is "30" followed by the
            // untranslated day key.
            Assert.Equal(143f, gauge.rectTransform.sizeDelta.x);
            Assert.Equal("30 BuildingPopupTitle_StatTooltip_ComputationDays", time.text);
            Assert.Equal((State.Legal, Color.green, false), (display.CurrentGaugeState, gauge.color, warning.enabled));

            // After 30 days in total the gauge turns to Warning: red, with the warning icon on and
            // the foreground image switched to the warned sprite.
            Fixture.PassDays(15);
            Assert.Equal((State.Warning, Color.red, true), (display.CurrentGaugeState, gauge.color, warning.enabled));
            Assert.Same(warned, World.Get<Image>(display, "gaugeFGImage").sprite);
            // Adding 3 Flour straight to the town's resources brings the state back to Legal with
            // no days passing, so the gauge re-evaluates when resources change.
            town.ResourcesOwner.IncreaseResource("Flour", 3);
            Assert.Equal(State.Legal, display.CurrentGaugeState);

            // Clearing the slot's villager deactivates the whole gauge object, with no new
            // ChangeBuildingSlot call.
            slot.ChangeVillager(null);
            Assert.False(display.gameObject.activeSelf);
        }
    
        /// <summary>
        /// Payable is also the Gold icon and NotPayable the Wood icon in the icon dictionary of
        /// CostDisplay. One reference check can therefore confirm both the background choice and
        /// the icon lookup by resource id.
        /// </summary>
        static readonly Sprite Payable = Sprite.Create(null, new Rect(), Vector2.zero), NotPayable = Sprite.Create(null, new Rect(), Vector2.zero);

        /// <summary>A cost display as its prefab holds it: text, icon and background, red when unpayable, green when the builder discounts it.</summary>
        static ConstructionCostDisplay CostDisplay(Transform parent)
        {
            // The object is created inactive and only then given its components. Unity does not
            // run Awake on an inactive object, so every field below is set before the display's
            // own setup can run.
            GameObject gameObject = new GameObject("Cost");
            gameObject.SetActive(false);
            gameObject.transform.SetParent(parent);
            ConstructionCostDisplay display = gameObject.AddComponent<ConstructionCostDisplay>();
            TextMeshProUGUI text = Ui.Text();
            text.transform.SetParent(gameObject.transform);
            ResourceIconDisplay icon = new GameObject("Icon").AddComponent<ResourceIconDisplay>();
            icon.transform.SetParent(gameObject.transform);
            // The icon display picks its sprite from a DataSpriteDictionary keyed by resource id;
            // only Gold and Wood have entries here.
            World.Set(icon, "resourceIcon", icon.gameObject.AddComponent<Image>());
            World.Set(icon, "resourceSprites", World.Set(ScriptableObject.CreateInstance<DataSpriteDictionary>(), "sprites", new Dictionary<string, Sprite> { { "Gold", Payable }, { "Wood", NotPayable } }));
            World.Set(display, "costText", text);
            // Both colours are DataColor assets wrapping a Color. The test later expects red as
            // FF0000FF and green as 00FF00FF in the cost text.
            World.Set(display, "canNotPayColor", World.Set(ScriptableObject.CreateInstance<DataColor>(), "color", Color.red));
            World.Set(display, "builderCanPayColor", World.Set(ScriptableObject.CreateInstance<DataColor>(), "color", Color.green));
            World.Set(display, "iconDisplay", icon);
            World.Set(display, "bgImage", gameObject.AddComponent<Image>());
            World.Set(display, "payableSprite", Payable);
            World.Set(display, "notPayableSprite", NotPayable);
            return display;
        }

        [Fact]
        public void ConstructionCosts_ShowOneLinePerCost_ColouredByPayability_AndTheBuildersDiscount()
        {
            TownManager town = Fixture.Town();
            // Gold 100 covers the Mill's 40 Gold, but Wood 10 does not cover its 30 Wood; Tickets
            // 5 is enough for the builder to take 3.
            Resource gold = Fixture.Resource("Gold", 100), wood = Fixture.Resource("Wood", 10), tickets = Fixture.Resource("Tickets", 5);
            ResourcesOwner resources = Fixture.Resources(town, gold, wood, tickets);
            BuildingAsset mill = Fixture.Building<BuildingAsset>("Mill", new[] { new ResourceCost(gold, 40, true), new ResourceCost(wood, 30, true) });
            // The builder takes 0.1 of a cost per assigned ticket, so 3 tickets cut a cost to 70
            // percent.
            Builder builder = Fixture.Builder(tickets, 0.1f);
            BuildingOwner owner = Fixture.Buildings(town, new[] { builder, mill }, Fixture.Timeline(1, builder, mill));
            Transform parent = new GameObject("Costs").transform;
            // One cost display already sits in the panel's list and is active, so the panel must
            // reuse it and add only what is still missing.
            ConstructionCostDisplay pooled = CostDisplay(parent);
            pooled.gameObject.SetActive(true);
            // costPrefab is a separate CostDisplay with no parent, used as the template for any
            // extra line.
            ConstructionCostsPanel panel = Ui.Display<ConstructionCostsPanel>(("costPrefab", CostDisplay(null)), ("costParent", parent), ("costDisplays", new List<ConstructionCostDisplay> { pooled }));

            panel.ChangeBuilding(owner.GetBuildingById("Mill"));
            panel.Refresh();
            var costs = World.Get<List<ConstructionCostDisplay>>(panel, "costDisplays");
            // The list grows from the one pooled display to two, one per cost of the Mill.
            Assert.Equal(2, costs.Count);
            TextMeshProUGUI goldText = World.Get<TextMeshProUGUI>(costs[0], "costText"), woodText = World.Get<TextMeshProUGUI>(costs[1], "costText");
            // Gold is payable and shows a plain "40". Wood needs 30 but only 10 is owned, so it is
            // wrapped in the red tag.
            Assert.Equal(("40", "<color=#FF0000FF>30"), (goldText.text, woodText.text));
            Assert.Equal((Payable, NotPayable), (World.Get<Image>(costs[0], "bgImage").sprite, World.Get<Image>(costs[1], "bgImage").sprite));
            Assert.Same(NotPayable, World.Get<Image>(World.Get<ResourceIconDisplay>(costs[1], "iconDisplay"), "resourceIcon").sprite);

            // With 3 tickets Gold becomes 40 × (1 − 3 × 0.1) = 28, coloured green for the
            // builder's discount. The text updates without Refresh.
            owner.Builder.AssignTickets(3);
            Assert.Equal("<color=#00FF00FF>28", goldText.text);
            // Wood is discounted to 30 × 0.7 = 21. Raising the stock from 10 to 25 makes it
            // payable, and it turns green as well.
            resources.IncreaseResource("Wood", 15);
            Assert.Equal("<color=#00FF00FF>21", woodText.text);

            // With no building, both lines are deactivated rather than removed from the list that
            // was read earlier.
            panel.ChangeBuilding(null);
            panel.Refresh();
            Assert.False(costs[0].gameObject.activeSelf || costs[1].gameObject.activeSelf);
        }
    
        [Fact]
        public void EfficiencyUpgrade_ShowsTheNextLevelItsCostAndOutput_BuysIt_AndDimsWhenMaxed()
        {
            TownManager town = Fixture.Town();
            // Gold 100 pays the first upgrade level (20) but, after that, not the second (200).
            // Tickets 0 leaves the builder's discount out of these costs.
            Resource gold = Fixture.Resource("Gold", 100), tickets = Fixture.Resource("Tickets", 0), wheat = Fixture.Resource("Wheat", 0, 100);
            ResourcesOwner resources = Fixture.Resources(town, gold, tickets, wheat);
            Builder builder = Fixture.Builder(tickets, 0.1f);
            BuildingAsset mill = Fixture.Building<BuildingAsset>("Mill", null, Fixture.Slot());
            // The mill produces a base 10 Wheat through the "BaseResource" formula, and the
            // upgrade bonuses are applied to that amount.
            var amount = Fixture.Formula(World.Set(new ResourceAmountWithBonus(), "baseResourceProduced", new ResourceAmount(wheat, 10)), "amountProducedFormula", "BaseResource");
            World.Set(mill.BuildingEffects.ProductionsEffects, "productionsEffects", new BuildingProductionEffect[] { World.Set(new ProduceResourceWithStatBonusEffect(), "resourcesProduce", new[] { amount }) });
            // Two upgrade levels: cost 20 for +0.5 and cost 200 for +1. The output shown is 10 ×
            // (1 + bonuses).
            World.Set(mill.BuildingUpgrades, "refUpgrades", new BuildingUpgrade[] { Fixture.Upgrade("Efficiency", gold, (20, 0.5f), (200, 1f)) });
            BuildingUpgrade efficiency = Fixture.Buildings(town, new[] { builder, mill }, Fixture.Timeline(2, builder, mill)).GetBuildingById("Mill").BuildingUpgrades.Upgrades["Efficiency"];
            TextMeshProUGUI level = Ui.Text("Level"), cost = Ui.Text("Cost"), line = Ui.Text("Line");
            Button button = new GameObject("Buy").AddComponent<Button>();
            BuildingUpgradeButton buy = Ui.Display<BuildingUpgradeButton>(("costText", cost), ("costButton", button));
            UpgradeResourceInfoLine info = Ui.Display<UpgradeResourceInfoLine>(("completeLineText", line), ("currentValueColor", Color.white));
            CanvasGroup group = new GameObject("Group").AddComponent<CanvasGroup>();
            Canvas buyCanvas = new GameObject("BuyCanvas").AddComponent<Canvas>();
            EfficiencyUpgradeDisplay display = Ui.Display<EfficiencyUpgradeDisplay>(("upgradeTitle", Ui.Text("Title")), ("upgradeLevelIcon", Image("Icon")), ("upgradeLevelText", level),
                ("upgradeCanvasGroup", group), ("upgradeButtonCostDisplay", buy), ("upgradeButtonCanvas", buyCanvas), ("resourceInfoLines", new[] { info }));

            // No level is owned yet, so the display offers level 1 of 2 at cost 20, and 100 Gold
            // makes the button interactable.
            display.ChangeUpgrade(efficiency);
            display.Refresh();
            Assert.Equal(("1/2", "20", true), (level.text, cost.text, button.interactable));
            // The line goes from the current 10 to the next 10 × 1.5 = 15.
            Assert.EndsWith("x10</color> <sprite name=\"ArrowRight\"> <sprite name=\"Wheat\"> x15", line.text);

            // Buying spends 20 and leaves 80 Gold. The display moves to level 2 at cost 200, and
            // 80 < 200 disables the button.
            buy.OnUpgradeButtonClick();
            Assert.Equal(("2/2", "200", false), (level.text, cost.text, button.interactable));
            // The bonuses add up: 10 × (1 + 0.5 + 1) = 25 as the next value.
            Assert.EndsWith("x15</color> <sprite name=\"ArrowRight\"> <sprite name=\"Wheat\"> x25", line.text);

            // 280 Gold now covers the 200, and the button re-enables with no click on the display.
            resources.IncreaseResource("Gold", 200);
            Assert.True(button.interactable);
            buy.OnUpgradeButtonClick();
            // At the last level the level text becomes the max key and the line keeps only the
            // current output, with no arrow.
            Assert.Equal(("Building_Upgrade_LevelMax", "<sprite name=\"Wheat\"> x25"), (level.text, line.text));
            // A maxed upgrade is dimmed to alpha 0.6, stops catching raycasts and hides the buy
            // canvas.
            Assert.Equal((0.6f, false, false), (group.alpha, group.blocksRaycasts, buyCanvas.enabled));
        }
    
        [Fact]
        public void ClassSatisfaction_ShowsTheCastlesGaugeAndStepOfItsClass_AndWarnsAtTheLowestStep()
        {
            TownManager town = Fixture.Town();
            BuildingOwner owner = Fixture.Buildings(town, new BuildingAsset[0]);
            Class peasants = World.Set(ScriptableObject.CreateInstance<Class>(), "id", "Peasant");
            // The Castle asset gets its satisfaction written into the backing field of its
            // CastleSatisfaction property, then is set as the owner's castle.
            owner.Castle = World.Set(ScriptableObject.CreateInstance<Kingdom.Run.Building.Castle.Castle>(), "<CastleSatisfaction>k__BackingField", CastleTests.Satisfaction(peasants));
            Image gauge = Image("Gauge"), warning = Image("Warning");
            TextMeshProUGUI step = Ui.Text("Step");
            // The colour table is indexed by satisfaction step: step 0 red, step 1 white, step 2
            // green.
            DataColorTable colors = World.Set(ScriptableObject.CreateInstance<DataColorTable>(), "colors", new[] { Color.red, Color.white, Color.green });
            Ui.Display<ClassSatisfactionDisplay>(("classToLink", peasants), ("satisfactionGauge", gauge), ("satisfactionStepName", step), ("satisfactionNameColors", colors), ("warningSprite", warning));

            // At the start the Peasant gauge is half full, on step 1, white, with no warning.
            Assert.Equal((0.5f, "CastlePopupSatisfaction_LevelName_1", Color.white, false), (gauge.fillAmount, step.text, step.color, warning.enabled));
            owner.Castle.CastleSatisfaction.ClassesSatisfaction["Peasant"].DecreaseValue(25);
            // Lowering Peasant satisfaction by 25 takes the fill to 0.25 and the step to 0. That
            // is the lowest step, so the name turns red and the warning shows.
            Assert.Equal((0.25f, "CastlePopupSatisfaction_LevelName_0", Color.red, true), (gauge.fillAmount, step.text, step.color, warning.enabled));
        }
    
        [Fact]
        public void BuilderPanel_AssignsTicketsUpToWhatIsOwned_ResetsWhenAPopupCloses_AndDisablesWithoutTickets()
        {
            TownManager town = Fixture.Town();
            // Only 2 tickets are owned while the builder allows up to 3, so ownership is the
            // binding limit.
            Resource tickets = Fixture.Resource("Tickets", 2);
            ResourcesOwner resources = Fixture.Resources(town, tickets);
            Builder builder = World.Set(Fixture.Builder(tickets, 0.1f), "maxAssignableTickets", 3);
            Fixture.Buildings(town, new BuildingAsset[] { builder }, Fixture.Timeline(1, builder));
            var linker = Kingdom.Tests.Town.TownWorld.Linker();
            GameObject popups = new GameObject("Popups");
            // The popups' holder is inactive before the popup components are added, so they are
            // not set up. They only serve as sources of the closing event the builder panel
            // listens to.
            popups.SetActive(false);
            World.Set(linker, "buildingPopup", popups.AddComponent<BuildingPopup>());
            World.Set(linker, "constructionPopup", popups.AddComponent<ConstructionPopup>());
            TextMeshProUGUI value = Ui.Text();
            Canvas enabled = new GameObject("Enabled").AddComponent<Canvas>(), disabled = new GameObject("Disabled").AddComponent<Canvas>();
            Button assign = new GameObject("Assign").AddComponent<Button>(), unassign = new GameObject("Unassign").AddComponent<Button>();
            BuilderPanel panel = Ui.Display<BuilderPanel>(("assignedTicketsValue", value), ("enabledCanvas", enabled), ("disabledCanvas", disabled), ("assignTicketsButton", assign),
                ("unassignTicketsButton", unassign), ("tooltipDisplayer", new GameObject("Tooltip").AddComponent<TPLib.UI.Tooltips.TPGenericTooltipDisplayer>()));

            // The counter reads assigned/max, and unassign is disabled while nothing is assigned.
            Assert.Equal(("0/3", true, false), (value.text, assign.interactable, unassign.interactable));
            panel.OnAssignTicketClick();
            panel.OnAssignTicketClick();
            panel.OnAssignTicketClick();
            // The third click assigns nothing, because only 2 tickets are owned. At that cap
            // assign is disabled and unassign enabled.
            Assert.Equal(("2/3", false, true), (value.text, assign.interactable, unassign.interactable));

            // The popup's OnPopupStartClosing delegate is fetched and invoked directly, standing
            // in for a real close; the panel drops its assignment to 0.
            World.Get<System.Action>(linker.ConstructionPopup, "OnPopupStartClosing")();
            Assert.Equal("0/3", value.text);
            resources.UseResource("Tickets", 2);
            // Spending both owned tickets swaps the enabled canvas for the disabled one and
            // disables assign.
            Assert.Equal((false, true, false), (enabled.enabled, disabled.enabled, assign.interactable));
        }
    }
}
