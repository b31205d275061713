/*
 * Builds a full building popup from parts with the Prefab helpers, shows a farm with one worker in
 * it, and checks the title, the worker slots and closing. Prefab.Part creates child components and
 * lets a callback set their fields, and Prefab.Build assembles the popup itself. Prefab.Kinds,
 * Prefab.Unset and Prefab.Data are set beforehand so they apply to that build. The popup is then
 * linked into the scene's UILinker and used through ChangeBuilding, Refresh and Open in that
 * order.
 */
using Kingdom.Run.Building;
using Kingdom.Run.Building.BuildingPopup;
using Kingdom.Run.Resource;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Tests.Villager;
using UnityEngine;
using Xunit;
using BuildingAsset = Kingdom.Run.Building.Building;

namespace Kingdom.Tests.Building
{
    public class BuildingPopupTests : WorldTest
    {
        /// <summary>A worker slot whose gauge is green while producing, red on a warning.</summary>
        private static BuildingPopupWorkerSlot WorkerSlot(Component panel) => Prefab.Part<BuildingPopupWorkerSlot>(panel, slot =>
            World.Set(slot, "buildingPopupWorkerGauge", Prefab.Part<BuildingPopupWorkerGauge>(slot, gauge =>
            {
                World.Set(gauge, "gaugeColors", new System.Collections.Generic.Dictionary<BuildingPopupWorkerGauge.ProductionGaugeState, Color> { { BuildingPopupWorkerGauge.ProductionGaugeState.Legal, Color.green }, { BuildingPopupWorkerGauge.ProductionGaugeState.Warning, Color.red } });
                World.Set(gauge, "gaugeFGSprites", new System.Collections.Generic.Dictionary<BuildingPopupWorkerGauge.ProductionGaugeState, Sprite> { { BuildingPopupWorkerGauge.ProductionGaugeState.Legal, null }, { BuildingPopupWorkerGauge.ProductionGaugeState.Warning, null } });
            })));

        [Fact]
        public void The_building_popup_shows_the_building_and_its_worker_slots_and_closes()
        {
            TownManager town = Fixture.Town();
            Stat farming = Fixture.Stat<FloatStat>("Farming", new Vector2(0, 10));
            Resource wheat = Fixture.Resource("Wheat", 0, 100);
            // The farm produces Wheat, capped at 100, driven by the Farming stat.
            BuildingAsset farm = ProductionTests.Farm(town, farming, wheat, null, wheat);
            // Ann starts with Farming at 5. Her first name and both portrait cameras are set, so
            // the portrait panel can show her.
            Kingdom.Run.Villager.Villager ann = Fixture.Worker("Ann", Fixture.Start(farming, 5));
            ann.Identity.Names = World.Set(new Kingdom.Run.Villager.Identity.Names { Identity = ann.Identity }, "firstName", "Ann");
            foreach (string camera in new[] { "renderCamera", "smallRenderCamera" })
                World.Set(ann.Identity.Portrait, camera, new GameObject(camera).AddComponent<Camera>());
            // Ann is placed in the farm's first slot before the popup exists, so the first Refresh
            // already sees her.
            farm.BuildingSlots[0].ChangeVillager(ann);
            Kingdom.Application.Generic.UILinker linker = Prefab.Scene();
            BuildingPopupSlotsPanel slots = null;
            BuildingPopupTitle title = null;
            Prefab.Kinds = new[] { typeof(Kingdom.Run.Stat.Display.StatIconDisplay), typeof(Kingdom.Run.Villager.Identity.Portrait.VillagerWorkAbilityPortrait), typeof(Kingdom.Run.Villager.Citizen.Display.CitizenLevelDisplay) };
            // These field names are listed in Prefab.Unset before the build.
            Prefab.Unset = new[] { "conditionGroup", "productionGroup", "buildingPopupTitleServiceDisplay", "illicitBuildingAffectDisplay", "illicitBarDisplay",
                "legalBuildingAffectDisplay", "legalBarDisplay", "popupTitleBG", "classIcon", "buildingSlotPopupMentoringFeedbacks" };
            Sprite farmSprite = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
            // The only sprite dictionary given to the build maps "Farm" to farmSprite, and the
            // ornament assertion later expects exactly that sprite.
            Prefab.Data = new object[] { World.Set(ScriptableObject.CreateInstance<TPLib.DataSpriteDictionary>(), "sprites", new System.Collections.Generic.Dictionary<string, Sprite> { { "Farm", farmSprite } }) };
            BuildingPopup popup = Prefab.Build<BuildingPopup>(p =>
            {
                World.Set(p, "buildingAnimationsDictionary", ScriptableObject.CreateInstance<BuildingAnimationsDictionary>());
                World.Set(p, "relatedResources", ScriptableObject.CreateInstance<BuildingPopupRelatedResources>());
                World.Set(p, "popupTitleParent", Prefab.Part<BuildingPopupTitleParent>(p, parent => World.Set(parent, "defaultPopupTitle", title = Prefab.Part<BuildingPopupTitle>(parent))));
                BuildingPopupPagesHandler pages = Prefab.Part<BuildingPopupPagesHandler>(p, handler =>
                {
                    // Two toggles, each paired with its own page canvas; the pages filters are an
                    // empty array.
                    World.Set(handler, "togglePages", new System.Collections.Generic.Dictionary<UnityEngine.UI.Toggle, Canvas> { { Prefab.Part<UnityEngine.UI.Toggle>(handler), Prefab.Part<Canvas>(handler) }, { Prefab.Part<UnityEngine.UI.Toggle>(handler), Prefab.Part<Canvas>(handler) } });
                    World.Set(handler, "pagesFilters", new Kingdom.Run.Villager.FilterBar.FilterListLayout[0]);
                });
                World.Set(p, "pagesHandler", pages);
                // The page handler created above is shared: the same instance goes to the popup
                // and to its page 1 parent. The slots panel is captured in slots so its worker
                // displays can be read later.
                World.Set(p, "page1Parent", Prefab.Part<BuildingPopupPage1Parent>(p, parent => World.Set(World.Set(parent, "buildingPopupPagesHandler", pages), "buildingPopupDefaultPage1", Prefab.Part<BuildingPopupPage1>(parent, page =>
                    World.Set(page, "slotsPanel", slots = Prefab.Part<BuildingPopupSlotsPanel>(page, panel =>
                        World.Set(panel, "workerSlots", new[] { WorkerSlot(panel), WorkerSlot(panel) })))))));
            });
            World.Set(linker, "buildingPopup", popup);
            // World.Step runs once after the popup is linked and before it is first used.
            World.Step();

            popup.ChangeBuilding(farm);
            popup.Refresh();
            popup.Open();

            Assert.True(popup.CurrentOpened);
            // The title shows the untranslated name key built from the building's id.
            Assert.Equal("Building_Name_Farm", World.Get<TMPro.TextMeshProUGUI>(title, "titleText").text);
            // The ornament is a component that holds its own Image under the same field name,
            // hence the nested reads.
            Assert.Same(farmSprite, World.Get<UnityEngine.UI.Image>(World.Get<Component>(title, "ornamentImage"), "ornamentImage").sprite);
            Assert.True(World.Get<Canvas>(popup, "builderCanvas").enabled);
            BuildingPopupWorkerSlot[] workers = World.Get<BuildingPopupWorkerSlot[]>(slots, "workerSlots");
            Assert.Same(ann, workers[0].VillagerPortraitPanel.PortraitVillager);
            // Ann's gauge is green, the Legal colour from WorkerSlot.
            Assert.Equal(Color.green, World.Get<UnityEngine.UI.Image>(World.Get<BuildingPopupWorkerGauge>(workers[0], "buildingPopupWorkerGauge"), "productionGauge").color);
            // The second worker display stays inactive.
            Assert.False(workers[1].gameObject.activeSelf);
            // Removing from the display clears the farm's slot itself, and the portrait panel is
            // emptied as a result.
            workers[0].OnRemoveVillagerClick();
            Assert.Null(farm.BuildingSlots[0].Villager);
            Assert.Null(workers[0].VillagerPortraitPanel.PortraitVillager);
            popup.Close();
            Assert.False(popup.IsOpened);
        }
    }
}
