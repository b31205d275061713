/*
 * Checks the stat displays: a value label for a stat group in each of its three styles, a tooltip
 * that splits a stat into base, trait and building parts, and the breakdown of a stat with no
 * owner. The tests that build an owner clear the static stat bonuses first. Translation texts are
 * set through Ui.Texts, so the expected strings are known.
 */
using Kingdom.Run.Stat;
using Kingdom.Run.Stat.Display;
using TMPro;
using UnityEngine;
using Xunit;

namespace Kingdom.Tests.Building
{
    public class StatDisplayTests : WorldTest
    {
        /// <summary>
        /// Builds a group of Strength 3 and Wit 5, each ranged 0 to 10, held by a villager's
        /// StatsOwner. It also returns the group asset, since the value display is linked by it.
        /// </summary>
        static (StatsOwner owner, StatGroup group) Caracs()
        {
            FloatStat strength = Fixture.Stat<FloatStat>("Strength", new Vector2(0, 10));
            FloatStat wit = Fixture.Stat<FloatStat>("Wit", new Vector2(0, 10));
            StatGroup group = World.Set(Fixture.Stat<StatGroup>("Caracs", Vector2.zero), "groupedStats", new Stat[] { strength, wit });
            return (Fixture.Stats(Kingdom.Tests.Villager.Folk.Villager("Ann"), new[] { Fixture.Start(strength, 3), Fixture.Start(wit, 5) }, group), group);
        }

        /// <summary>
        /// The group's sum is 8 of a maximum 20: showMax gives 8/20, showAsBonus +8, and
        /// showAsAverage 8 over two stats, 4. After Wit +2 the sum is 10, so the rows expect 10/20,
        /// +10 and 5.
        /// </summary>
        [Theory]
        [InlineData("showMax", "8/20", "10/20")]
        [InlineData("showAsBonus", "+8", "+10")]
        [InlineData("showAsAverage", "4", "5")]
        public void ValueDisplay_ShowsTheOwnersStatInItsStyle_AndFollowsIt(string style, string shown, string shownAfterChange)
        {
            // Bonuses are kept at type level, so any left by other tests would shift the values.
            StatBonus.ResetStatBonus();
            (StatsOwner owner, StatGroup group) = Caracs();
            TextMeshProUGUI text = Ui.Text();
            // Turns on the one style flag named by the theory row.
            StatValueDisplay display = Ui.Display<StatValueDisplay>(("refStat", group), ("valueText", text), (style, true));

            display.ChangeLinkedStat(owner);
            display.Refresh();
            Assert.Equal(shown, text.text);
            // No Refresh follows this change: the label follows the owner's stat by itself.
            owner.IncreaseStat("Wit", 2);
            Assert.Equal(shownAfterChange, text.text);
        }

        [Fact]
        public void Tooltip_SplitsBaseTraitAndBuildingParts_ShowingOnlyThoseThatCount()
        {
            StatBonus.ResetStatBonus();
            (StatsOwner owner, _) = Caracs();
            Stat wit = owner.GetStatById("Wit");
            StatTooltip tooltip = Ui.Display<StatTooltip>();
            TextMeshProUGUI[] texts = new TextMeshProUGUI[6];
            string[] fields = { "titleText", "baseValueText", "traitValueText", "buildingValueText", "totalValueText", "descriptionText" };
            for (int i = 0; i < fields.Length; i++)
                World.Set(tooltip, fields[i], texts[i] = Ui.Text(fields[i]));

            using var table = Ui.Texts("Stat_Tooltip_Base", "Base {0}", "Stat_Tooltip_Trait", "Trait {0}", "Stat_Tooltip_Total", "Total {0}");
            tooltip.SetContent(wit);
            tooltip.Display();
            Assert.Equal("Base 5", texts[1].text);
            // With no bonus only the base shows, while the trait, building and total lines stay
            // hidden.
            Assert.False(texts[2].gameObject.activeSelf || texts[3].gameObject.activeSelf || texts[4].gameObject.activeSelf);

            // A trait bonus of 2 brings up the trait and total lines (5 + 2 = 7). The building
            // line, still without a bonus, stays hidden.
            wit.StatBonus.ChangeTraitBonus(2);
            Assert.True(texts[2].gameObject.activeSelf && texts[4].gameObject.activeSelf);
            Assert.False(texts[3].gameObject.activeSelf);
            Assert.Equal("Trait +2", texts[2].text);
            Assert.Equal("Total 7", texts[4].text);
        }

        [Fact]
        public void Tooltip_OfAConditionTemplateWithNoOwner_ListsItsBreakdownAtZero()
        {
            // The building popup links template stats, which have no owner, to its stat displays.
            FloatStat morale = Fixture.Stat<FloatStat>("Morale", new Vector2(0, 10));

            using var table = Ui.Texts("Stat_Tooltip_Relations", "Relations", "Stat_Tooltip_Work", "Work", "Stat_Tooltip_Trait", "Trait");
            // Without an owner, each part of the breakdown reads zero. The first line is not
            // checked here.
            var lines = morale.GetComputationDetailsTooltipTexts();

            Assert.Equal("Relations <style=\"Number\">0</style>", lines[1].Content);
            Assert.Equal("Work <style=\"Number\">0</style>", lines[2].Content);
            Assert.Equal("Trait <style=\"Number\">0</style>", lines[3].Content);
        }
    }
}
