/*
 * Tests for the kingdom's HUD and popup displays: each test builds the needed game objects in
 * code, fills their serialized fields by reflection through World.Set, and then drives them by
 * stepping frames, raising events or changing the model. Each test then checks what the displays
 * show: texts, alpha, sprites, active flags or delegate lists. World.Set returns its target, so
 * calls nest to set several fields of one component in a single expression. WorldTest destroys
 * every game object after each test, and the assembly runs tests serially, so no objects carry
 * over between tests.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Attic;
using Kingdom.Run.Couple.DatingPopup;
using Kingdom.Run.House.Display;
using Kingdom.Run.Resource;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Identity.Display;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.Trait.Display;
using Kingdom.Run.Villager.VillagerPopup;
using Kingdom.Tests.Building;
using Kingdom.Tests.Town;
using TMPro;
using TPLib;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Resource = Kingdom.Run.Resource.Resource;
using House = Kingdom.Run.House.House;
using Sex = Kingdom.Run.Villager.Identity.PhysicalIdentity.Sex;
using VillagerAsset = Kingdom.Run.Villager.Villager;

namespace Kingdom.Tests.Villager
{
    public class VillagerDisplayTests : WorldTest
    {
        [Fact]
        public void The_housed_count_shows_housed_over_living_villagers_and_only_on_the_road_view()
        {
            Folk.Clock();
            Folk.Kingdom();
            VillagerAsset ann = Folk.Resident("Ann");
            Folk.Resident("Bob");
            // Set returns the loader itself, so the same instance later has OnRoadLoaded raised on
            // it.
            SceneLoader loader = World.Set(SceneLoader.Instance, "roadSceneIndex", 1);
            GameObject hud = new GameObject("HousedCount");
            TextMeshProUGUI text = hud.AddComponent<TextMeshProUGUI>();
            CanvasGroup group = hud.AddComponent<CanvasGroup>();
            World.Set(World.Set(hud.AddComponent<VillagerHousedCount>(), "villagerCountText", text), "villagerCountCanvasGroup", group);
            // One frame lets the new component start up; only after that is the text expected to
            // read "0 / 2", with the group still hidden at alpha 0.
            World.Step();
            Assert.Equal("0 / 2", text.text);
            Assert.Equal(0f, group.alpha);

            // No frame is stepped between this change and the next assert, so the count is
            // expected to redraw synchronously when a house takes Ann's family: 1 housed of 2
            // living.
            Folk.House(false).ChangeFamily(ann.Family);
            Assert.Equal("1 / 2", text.text);
            // Only raising OnRoadLoaded with true makes the group visible; until then alpha stays
            // 0 even though the count is already correct.
            Folk.Raise(loader, "OnRoadLoaded", true);
            Assert.Equal(1f, group.alpha);
        }

        /// <summary>
        /// The villager popup's header: full name, age (redrawn on each birthday), sex, and the
        /// previous/next buttons shown only when there is another villager to go to.
        /// </summary>
        [Fact]
        public void The_identity_box_shows_the_villager_and_redraws_its_age_on_its_birthday()
        {
            TimeManager clock = Folk.Clock();
            Folk.Kingdom();
            TownWorld.Linker();
            VillagerAsset ann = Folk.Resident("Ann");
            // The last name is set on the names object directly, so the header is expected to join
            // it with the first name as "Ann Smith".
            World.Set(ann.Identity.Names, "lastName", "Smith");
            Folk.Age(ann, 30);
            GameObject box = new GameObject("IdentityBox");
            VillagerPopupIdentityBox identityBox = box.AddComponent<VillagerPopupIdentityBox>();
            TextMeshProUGUI name = box.AddComponent<TextMeshProUGUI>(), age = Ui.Text("Age"), sex = Ui.Text("Sex");
            World.Set(identityBox, "villagerName", name);
            World.Set(identityBox, "villagerAge", World.Set(age.gameObject.AddComponent<AgeDisplay>(), "villagerAge", age));
            World.Set(identityBox, "villagerSex", World.Set(sex.gameObject.AddComponent<SexDisplay>(), "villagerSex", sex));
            VillagerPopupChangeVillagerButton next = new GameObject("Next").AddComponent<VillagerPopupChangeVillagerButton>();
            World.Set(identityBox, "nextButton", next);
            World.Set(identityBox, "previousButton", new GameObject("Previous").AddComponent<VillagerPopupChangeVillagerButton>());

            // The identity must be given before Refresh, which reads it to fill the name, age and
            // sex texts.
            identityBox.ChangeVillagerIdentity(ann.Identity);
            identityBox.Refresh();
            Assert.Equal(("Ann Smith", "30", SexDisplay.Constants.FemaleString), (name.text, age.text, sex.text));
            // With Ann the only villager there is nowhere to go, so the next button stays
            // inactive.
            Assert.False(next.gameObject.activeSelf);

            Folk.Resident("Bob");
            // Moving the date one year ahead and raising OnDayChanged is all that updates the age;
            // Refresh is not called again, so the box redraws from the event, and the new resident
            // Bob now gives the next button a target.
            Folk.Raise(Folk.SetDate(clock, clock.CurrentDate.AddYears(1)), "OnDayChanged");
            Assert.Equal("31", age.text);
            Assert.True(next.gameObject.activeSelf);
        }

        [Fact]
        public void The_house_count_shows_occupied_over_built_houses_and_follows_the_moves()
        {
            Folk.Clock();
            Folk.Kingdom();
            VillagerAsset ann = Folk.Resident("Ann");
            Folk.House(false);
            House house = Folk.House(false);
            GameObject hud = new GameObject("HouseCount");
            TextMeshProUGUI text = hud.AddComponent<TextMeshProUGUI>();
            World.Set(hud.AddComponent<HouseFullCount>(), "houseCountText", text);
            World.Step();
            // Two houses are built and none is occupied yet, so the count reads 0 occupied over 2
            // built.
            Assert.Equal("0 / 2", text.text);

            // Moving Ann's family into the second house is expected to redraw at once, without a
            // frame step.
            house.ChangeFamily(ann.Family);
            Assert.Equal("1 / 2", text.text);
        }

        /// <summary>
        /// The affinity shown for two villagers on the dating popup: the level their affinity
        /// reaches (0.301 as AffinityTests computes it), as a text and a colour.
        /// </summary>
        [Theory]
        [InlineData(Sex.Female, true, "Affinity_Good", 1)]
        public void The_couple_affinity_shows_the_level_the_pair_reaches(Sex bobOrientation, bool bobLikesFishing, string text, int colour)
        {
            Folk.Clock();
            Folk.Affinity(Folk.Kingdom());
            VillagerAsset ann = Folk.Single("Ann", 30, true, Sex.Male, ("Fishing", true));
            VillagerAsset bob = Folk.Single("Bob", 33, false, bobOrientation, ("Fishing", bobLikesFishing));
            GameObject gameObject = new GameObject("Affinity");
            CoupleAffinityDisplay display = gameObject.AddComponent<CoupleAffinityDisplay>();
            Color[] colours = { Color.red, Color.green };
            World.Set(display, "affinityValueText", gameObject.AddComponent<TextMeshProUGUI>());
            World.Set(display, "textBG", gameObject.AddComponent<Image>());
            // The colour table is indexed by the level value: 0 gives red, 1 gives green.
            World.Set(display, "colorTable", World.Set(ScriptableObject.CreateInstance<DataColorTable>(), "colors", colours));
            World.Set(display, "textKeyTable", World.Set(ScriptableObject.CreateInstance<DataStringTable>(), "strings", new[] { "Affinity_Bad", "Affinity_Good" }));
            // Two thresholds: from 0 the level is 0, from 0.25 it is 1. With the 0.301 affinity
            // named in the summary, 0.25 is the highest threshold reached, so the level is 1,
            // which yields "Affinity_Good" and Color.green.
            World.Set(display, "thresholdsTable", World.Set(ScriptableObject.CreateInstance<DataFloatToIntTable>(), "entries",
                new[] { new DataFloatToIntTable.Entry { Threshold = 0f, Value = 0 }, new DataFloatToIntTable.Entry { Threshold = 0.25f, Value = 1 } }));

            // The couple must be set before Refresh computes the level.
            display.ChangeCouple(ann, bob);
            display.Refresh();

            Assert.Equal(text, World.Get<TextMeshProUGUI>(display, "affinityValueText").text);
            Assert.Equal(colours[colour], World.Get<Image>(display, "textBG").color);
        }

        /// <summary>
        /// The attic button: its skin turns to the full-stock one as soon as a good of the attic
        /// reaches its stock, and only then does its tooltip warn.
        /// </summary>
        [Fact]
        public void The_attic_button_warns_when_a_good_of_the_attic_is_at_full_stock()
        {
            Resource wheat = Fixture.Resource("Wheat", 0, 10), fish = Fixture.Resource("Fish", 0, 10);
            // The group resource named "Attic" bundles wheat and fish, so the button watches both
            // goods through it.
            Resource attic = World.Set(World.Set(ScriptableObject.CreateInstance<ResourceGroup>(), "id", "Attic"), "groupedResources", new[] { wheat, fish });
            ResourcesOwner owner = Fixture.Resources(Fixture.Town(), wheat, fish, attic);
            GameObject gameObject = new GameObject("AtticButton");
            AtticButton button = gameObject.AddComponent<AtticButton>();
            // Setting the target graphic makes unityButton.image return this Image, which is where
            // the skin's normal sprite is expected to land.
            Button unityButton = World.Set(gameObject.AddComponent<Button>(), "m_TargetGraphic", gameObject.AddComponent<Image>());
            AtticButton.AtticButtonSkin[] skins = { new AtticButton.AtticButtonSkin(), new AtticButton.AtticButtonSkin() };
            // Each skin gets its own newly created sprites, so Assert.Same can tell which skin the
            // button applied.
            foreach (AtticButton.AtticButtonSkin skin in skins)
                foreach (string sprite in new[] { "normalSprite", "highlightSprite", "pressedSprite", "iconSprite", "bgSprite" })
                    World.Set(skin, sprite, Sprite.Create(null, new Rect(), Vector2.zero));
            foreach ((string field, object value) in new (string, object)[] { ("resourceGroup", attic), ("icon", new GameObject("Icon").AddComponent<Image>()),
                ("background", new GameObject("Background").AddComponent<Image>()), ("button", unityButton), ("noStockFullSkin", skins[0]), ("stockFullSkin", skins[1]),
                ("tooltipDisplayer", gameObject.AddComponent<TPGenericTooltipDisplayer>()) })
                World.Set(button, field, value);
            World.Step();

            // After the first change of 5 Fish is not yet at full stock, so the button keeps the
            // no-stock-full skin and gives no emphasis tooltip.
            owner.GetResourceById("Fish").ChangeValue(5);
            Assert.Same(skins[0].NormalSprite, unityButton.image.sprite);
            Assert.Null(button.GetEmphasisTooltipText());

            // The second change of 5 brings Fish to full stock; the button switches both its
            // button sprite and its icon to the full-stock skin and starts returning the
            // "Attic_Emphase" key.
            owner.GetResourceById("Fish").ChangeValue(5);
            Assert.Same(skins[1].NormalSprite, unityButton.image.sprite);
            Assert.Same(skins[1].IconSprite, World.Get<Image>(button, "icon").sprite);
            Assert.Equal("Attic_Emphase", button.GetEmphasisTooltipText());
        }

        /// <summary>
        /// A villager's traits panel: one pooled group a visible trait, in the order of the panel's
        /// sub-categories, each group showing the trait's name and its time left.
        /// </summary>
        [Fact]
        public void The_traits_panel_lists_the_visible_traits_by_sub_category_and_follows_their_changes()
        {
            TimeManager clock = Folk.Clock();
            Folk.Kingdom();
            World.Set(World.Set(new GameObject("Settings").AddComponent<SettingsLinker>(), "traitsSettings", ScriptableObject.CreateInstance<TraitsSettings>()).TraitsSettings,
                "backgroundIdentityLevelSprites", new[] { Sprite.Create(null, new Rect(), Vector2.zero) });
            VillagerAsset ann = Folk.Resident("Ann");
            // The panel lists only the Personnality and Life sub-categories, in that order.
            TraitsGroupDisplay panel = Panel(Trait.EnumSubCategory.Personnality, Trait.EnumSubCategory.Life);
            ann.TraitsOwner.AddTraits(new[] { Folk.Trait("Sick", days: 10), Folk.Trait("Brave", category: Trait.EnumCategory.Identity) });
            // Lazy is added dormant, and the expected list leaves it out, so dormant traits are
            // not given a group here.
            ann.TraitsOwner.AddTraits(new[] { Folk.Trait("Lazy", category: Trait.EnumCategory.Identity) }, isDormant: true);

            panel.ChangeVillager(ann);
            // Refresh fills the pooled groups; the frame step after it lets the new group objects
            // start before their texts are read.
            panel.Refresh();
            World.Step();
            // Brave comes before Sick, following the panel's sub-category order rather than the
            // order the traits were added. Only the Name child carries a TextMeshProUGUI, so
            // GetComponentInChildren reads the trait name.
            Assert.Equal(new[] { "Trait_Name_Brave", "Trait_Name_Sick" }, Shown(panel).Select(group => group.GetComponentInChildren<TextMeshProUGUI>().text));
            // The second shown group is Sick, the trait with a 10-day duration, so its gauge
            // starts full at 1.
            Image gauge = World.Get<Image>(Shown(panel)[1].GetComponentInChildren<TraitGaugeDisplay>(), "traitGauge");
            Assert.Equal(1f, gauge.fillAmount);

            Folk.Raise(clock, "OnAmountOfDaysPassed", 4);
            // After 4 of 10 days pass, 6 of 10 remain: 6 / 10 = 0.6, compared to 3 decimal places.
            Assert.Equal(0.6f, gauge.fillAmount, 3);
            // Removing a trait deactivates its pooled group rather than destroying it, so Shown,
            // which keeps only active groups, no longer lists it.
            ann.TraitsOwner.RemoveTrait("Brave");
            Assert.Equal(new[] { "Trait_Name_Sick" }, Shown(panel).Select(group => group.GetComponentInChildren<TextMeshProUGUI>().text));
        }

        /// <summary>A dormant trait's name shows as "???", or not at all where the display hides locked traits.</summary>
        [Theory]
        [InlineData(false, true, TraitNameDisplay.Constants.LockedNameString)]
        [InlineData(true, false, "")]
        public void A_dormant_trait_name_is_hidden(bool hideIfTraitLocked, bool shown, string text)
        {
            Folk.Clock();
            Folk.Kingdom();
            World.Set(new GameObject("Settings").AddComponent<SettingsLinker>(), "traitsSettings", ScriptableObject.CreateInstance<TraitsSettings>());
            VillagerAsset ann = Folk.Resident("Ann");
            ann.TraitsOwner.AddTraits(new[] { Folk.Trait("Lazy") }, isDormant: true);
            TextMeshProUGUI name = Ui.Text("Name");
            // Only hideIfTraitLocked changes between the cases; the trait is dormant in both.
            TraitNameDisplay display = World.Set(World.Set(name.gameObject.AddComponent<TraitNameDisplay>(), "traitName", name), "hideIfTraitLocked", hideIfTraitLocked);

            display.ChangeTrait(ann.TraitsOwner.GetTrait("Lazy"));
            display.Refresh();

            // A disabled text may keep a null value, so null is compared as "". With hiding off,
            // the text is enabled and shows the locked string; with hiding on, it is disabled and
            // empty.
            Assert.Equal((shown, text), (name.enabled, name.text ?? ""));
        }

        [Fact]
        public void The_villager_bar_destroyed_after_the_town_no_longer_hears_births()
        {
            Folk.Clock();
            Kingdom.Run.Town.TownManager town = Folk.Kingdom();
            // A fresh VillagerGroups is assigned to the town before the bar is built.
            town.VillagerOwner.VillagerGroups = new Kingdom.Run.Villager.FilterBar.VillagerGroups.VillagerGroups();
            Kingdom.Run.Villager.FilterBar.VillagerFilterBar bar = Prefab.Build<Kingdom.Run.Villager.FilterBar.VillagerFilterBar>();
            // One frame lets the bar start up, which is when it is expected to subscribe to the
            // town's births.
            World.Step();

            // The town is destroyed first, so the bar is destroyed after the town it listens to is
            // gone.
            UnityEngine.Object.DestroyImmediate(town.gameObject);
            UnityEngine.Object.DestroyImmediate(bar.gameObject);

            // The check compares each handler's Target with the bar by reference, so the test
            // passes only if no handler bound to that bar is left in OnVillagerBirth.
            Assert.DoesNotContain(World.Get<System.Delegate>(town.VillagerOwner, "OnVillagerBirth").GetInvocationList(), handler => handler.Target == (object)bar);
        }

        /// <summary>A traits panel as its prefab holds it: a group prefab with a name text and a gauge.</summary>
        private static TraitsGroupDisplay Panel(params Trait.EnumSubCategory[] subCategories)
        {
            // The group prefab holds two children: Name, with the name text, and Gauge, with the
            // fill image.
            GameObject prefab = new GameObject("TraitGroup");
            GameObject name = new GameObject("Name"), gauge = new GameObject("Gauge");
            name.transform.SetParent(prefab.transform);
            gauge.transform.SetParent(prefab.transform);
            TraitDisplay[] displays =
            {
                World.Set(name.AddComponent<TraitNameDisplay>(), "traitName", name.AddComponent<TextMeshProUGUI>()),
                World.Set(gauge.AddComponent<TraitGaugeDisplay>(), "traitGauge", gauge.AddComponent<Image>()),
            };
            // The group is given both child displays, so each shown group fills its name and its
            // gauge from the same trait.
            TraitGroupDisplay group = World.Set(World.Set(prefab.AddComponent<TraitGroupDisplay>(), "traitDisplays", displays), "backgroundImage", prefab.AddComponent<Image>());
            TraitsGroupDisplay panel = new GameObject("Traits").AddComponent<TraitsGroupDisplay>();
            // pooledTraits starts as an empty list, and new groups are cloned from the prefab
            // under the panel's own transform.
            foreach ((string field, object value) in new (string, object)[] { ("subCategories", subCategories), ("pooledTraits", new List<TraitGroupDisplay>()), ("prefab", group), ("traitsParent", panel.transform) })
                World.Set(panel, field, value);
            return panel;
        }

        /// <summary>
        /// Only active pooled groups count as shown; inactive ones are groups kept in the pool for
        /// reuse.
        /// </summary>
        private static TraitGroupDisplay[] Shown(TraitsGroupDisplay panel) => World.Get<List<TraitGroupDisplay>>(panel, "pooledTraits").Where(group => group.gameObject.activeSelf).ToArray();
    }
}
