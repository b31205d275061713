/*
 * Tests the house popup and its parts: the no-babies toggle, the have-a-baby button, the baby
 * chances band and the full popup. Each is linked to a house through ChangeLiveable. Home() builds
 * a town from templates, with gold, parenthood settings, a married couple and a house holding the
 * family of the first living villager. Most tests then relink to a second, empty house and check
 * that the display updates at once, without a Refresh.
 */
using Kingdom.Application.Generic.ExtendedToggle;
using Kingdom.Run.Couple;
using Kingdom.Run.House.HousePopup;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using House = Kingdom.Run.House.House;

namespace Kingdom.Tests.Villager
{
    public class HousePopupTests : WorldTest
    {
        /// <summary>Ann and Bob, married in a house, babies possible (chance 1), stopping babies costing 10 of 25 gold.</summary>
        private static (House house, MarriedCouple couple) Home()
        {
            TownManager town = Templates.Town();
            Resource gold = town.ResourcesOwner.GetResourceById("Gold");
            gold.ChangeValue(25);
            CoupleParenthoodSettings parenthood = town.DatingOwner.CoupleParenthoodSettings;
            // A probability formula of 1 puts the chances band on High, since it is at or above
            // 0.5.
            World.Set(parenthood, "babyProbabilityFormula", Folk.Formula("1"));
            World.Set(parenthood, "linkedStat", Folk.Stat("Morale"));
            // Stopping babies costs 10 gold; paying it takes the gold from 25 to 15.
            World.Set(parenthood, "forceNoBabiesCost", new ResourceCost(gold, 10, false));
            Folk.Affinity(town);
            VillagersOwner owner = Templates.Owner(Templates.Villager("Baby", new Vector2Int(0, 0)),
                Templates.Villager("Mother", new Vector2Int(30, 30), female: true), Templates.Villager("Father", new Vector2Int(30, 30), female: false));
            MarriedCouple couple = MarriedCouple.TryMarry(owner.LivingVillagers[0], owner.LivingVillagers[1], 0.5f);
            House house = Folk.House(false);
            house.ChangeFamily(owner.LivingVillagers[0].Family);
            return (house, couple);
        }

        [Fact]
        public void The_no_babies_toggle_of_a_house_shows_its_cost_and_stops_babies_for_it()
        {
            (House house, MarriedCouple couple) = Home();
            // This toggle is wired by hand: the ExtendedToggle points at the same Toggle and has
            // an empty component list.
            Toggle toggle = new GameObject("NoBabies").AddComponent<Toggle>();
            ExtendedToggle extended = World.Set(toggle.gameObject.AddComponent<ExtendedToggle>(), "toggle", toggle);
            World.Set(extended, "components", new System.Collections.Generic.List<ExtendedToggleComponent>());
            HouseDisableBabiesToggle noBabies = toggle.gameObject.AddComponent<HouseDisableBabiesToggle>();
            World.Set(noBabies, "costToggle", toggle);
            World.Set(noBabies, "costExtendedToggle", extended);
            World.Set(noBabies, "costText", Kingdom.Tests.Building.Ui.Text());

            noBabies.ChangeLiveable(house);
            // The popup refreshes its pages once they all point at the new house.
            noBabies.Refresh();

            // The cost text shows the 10 gold set in Home().
            Assert.Equal("10", World.Get<TMPro.TextMeshProUGUI>(noBabies, "costText").text);
            Assert.True(toggle.interactable);
            // Turning the toggle on stops babies for the couple and pays 10 of the 25 gold,
            // leaving 15.
            noBabies.OnChangeForceNoBabiesChangedValue(true);
            Assert.True(couple.IsForcingNoBabies);
            Assert.Equal(15, TownManager.Instance.ResourcesOwner.GetResourceById("Gold").CurrentValue);
        }

        [Fact]
        public void The_no_babies_toggle_is_enabled_for_the_house_it_is_linked_to_at_once()
        {
            (House house, _) = Home();
            // Prefab.Build fills the toggle's parts, unlike the hand-wired toggle above.
            HouseDisableBabiesToggle noBabies = Prefab.Build<HouseDisableBabiesToggle>();

            noBabies.ChangeLiveable(house);
            Assert.True(World.Get<Toggle>(noBabies, "costToggle").interactable);
            // A new house with no couple disables the toggle straight away, with no Refresh.
            noBabies.ChangeLiveable(Folk.House(false));
            Assert.False(World.Get<Toggle>(noBabies, "costToggle").interactable);
        }

        [Fact]
        public void The_have_a_baby_button_is_enabled_for_the_house_it_is_linked_to_at_once()
        {
            (House house, _) = Home();
            // The have-a-baby cost is set here, because Home() sets only the no-babies cost.
            World.Set(TownManager.Instance.DatingOwner.CoupleParenthoodSettings, "forceExpectBabyCost", new ResourceCost(TownManager.Instance.ResourcesOwner.GetResourceById("Gold"), 10, false));
            HouseExpectBabyButton haveBaby = Prefab.Build<HouseExpectBabyButton>();

            haveBaby.ChangeLiveable(house);
            Assert.True(World.Get<Button>(haveBaby, "costButton").interactable);
            haveBaby.ChangeLiveable(Folk.House(false));
            Assert.False(World.Get<Button>(haveBaby, "costButton").interactable);
        }

        /// <summary>A display naming a band of its value: Low under 0.5, else High.</summary>
        private static void Bands(Component display)
        {
            // A value at or above 0 maps to index 0, and at or above 0.5 to index 1; the index
            // picks the text and the color. Probability 1 gives High, and an empty house gives
            // Low.
            World.Set(display, "thresholdsTable", World.Set(ScriptableObject.CreateInstance<TPLib.DataFloatToIntTable>(), "entries",
                new[] { new TPLib.DataFloatToIntTable.Entry { Threshold = 0, Value = 0 }, new TPLib.DataFloatToIntTable.Entry { Threshold = 0.5f, Value = 1 } }));
            World.Set(display, "textKeyTable", World.Set(ScriptableObject.CreateInstance<TPLib.DataStringTable>(), "strings", new[] { "Low", "High" }));
            World.Set(display, "colorTable", World.Set(ScriptableObject.CreateInstance<TPLib.DataColorTable>(), "colors", new[] { Color.white, Color.green }));
        }

        [Fact]
        public void The_baby_chances_band_shows_the_house_it_is_linked_to_at_once()
        {
            (House house, _) = Home();
            var display = Prefab.Build<Kingdom.Run.House.Display.ExpectBabyChancesDisplay>(Bands);

            display.ChangeLiveable(house);
            Assert.Equal("High", World.Get<TMPro.TextMeshProUGUI>(display, "chancesText").text);
            display.ChangeLiveable(Folk.House(false));
            Assert.Equal("Low", World.Get<TMPro.TextMeshProUGUI>(display, "chancesText").text);
        }

        [Fact]
        public void The_house_popup_shows_its_house_family_and_couple_steps_to_the_next_house_and_closes_empty()
        {
            (House house, MarriedCouple couple) = Home();
            House next = Folk.House(false);
            // The scene and the Prefab settings are prepared before Build, which uses them.
            Prefab.Scene();
            HousePopupFamilyPage page = null;
            HousePopupRelationPanel relations = null;
            Prefab.Kinds = new[] { typeof(Kingdom.Run.Villager.Citizen.Display.CitizenLevelDisplay), typeof(Kingdom.Run.Couple.Affection.AffectionGaugeDisplay) };
            Prefab.Unset = new[] { "classIcon", "textBG" };
            HousePopup popup = Prefab.Build<HousePopup>(p =>
            {
                World.Set(p, "houseAnimationsDictionary", ScriptableObject.CreateInstance<HouseAnimationsDictionary>());
                // The family page holds one child slot, two slot titles each keyed by its own
                // field name, and a chances display banded as above.
                page = Prefab.Part<HousePopupFamilyPage>(p, family =>
                {
                    World.Set(family, "childSlots", new[] { Prefab.Part<HousePopupChildSlot>(family) });
                    foreach (string title in new[] { "ownerSlotTitle", "partnerSlotTitle" })
                        World.Set(family, title, Prefab.Part<HousePopupSlotTitle>(family, slot => World.Set(slot, "slotTitleTextKey", title)));
                    World.Set(family, "expectBabyChancesDisplay", Prefab.Part<Kingdom.Run.House.Display.ExpectBabyChancesDisplay>(family, Bands));
                });
                World.Set(p, "familyPages", new[] { page });
                // The relation panel is kept so the test can check its couple canvas. Its affinity
                // display uses the same bands.
                World.Set(p, "relationPanel", relations = Prefab.Part<HousePopupRelationPanel>(p, panel => World.Set(panel, "affinityDisplay", Prefab.Part<Kingdom.Run.Couple.DatingPopup.CoupleAffinityDisplay>(panel, Bands))));
                // The page parent points back at the very page listed in familyPages.
                World.Set(p, "familyPageParent", Prefab.Part<HousePopupFamilyPageParent>(p, parent => World.Set(parent, "houseFamilyPage", page)));
            });
            World.Step();

            // The owner-title text is registered only for this block. The link, refresh and open
            // happen inside it, so the family title is formatted with the couple's last name.
            using (Kingdom.Tests.Building.Ui.Texts("House_OwnerTitle", "The {0} family"))
            {
                popup.ChangeLiveable(house);
                popup.Refresh();
                popup.Open();
            }

            Assert.True(popup.CurrentOpened);
            // The married group is shown and the single group is hidden, since the house holds a
            // married couple.
            Assert.Equal(1, World.Get<CanvasGroup>(page, "marriedFamilyCanvasGroup").alpha);
            Assert.Equal(0, World.Get<CanvasGroup>(page, "singleFamilyCanvasGroup").alpha);
            Assert.Equal($"The {couple.Owner.Identity.LastName} family", World.Get<TMPro.TextMeshProUGUI>(page, "familyTitle").text);
            Assert.Equal("High", World.Get<TMPro.TextMeshProUGUI>(World.Get<Kingdom.Run.House.Display.ExpectBabyChancesDisplay>(page, "expectBabyChancesDisplay"), "chancesText").text);
            Assert.True(World.Get<Toggle>(World.Get<HouseDisableBabiesToggle>(page, "disableBabiesToggleDisplay"), "costToggle").interactable);
            Assert.True(World.Get<Canvas>(relations, "coupleCanvas").enabled);
            // Next steps to the other house, which has no couple. The couple canvas hides and the
            // single-family group shows.
            page.OnNextClick();
            Assert.Same(next, popup.Liveable);
            Assert.False(World.Get<Canvas>(relations, "coupleCanvas").enabled);
            Assert.Equal(0, World.Get<CanvasGroup>(page, "marriedFamilyCanvasGroup").alpha);
            Assert.Equal(1, World.Get<CanvasGroup>(page, "singleFamilyCanvasGroup").alpha);
            // With two houses, a second Next wraps back to the first.
            page.OnNextClick();
            Assert.Same(house, popup.Liveable);
            // Closing the popup also clears the house it was linked to.
            popup.Close();
            Assert.False(popup.IsOpened);
            Assert.Null(popup.Liveable);
        }
    }
}
