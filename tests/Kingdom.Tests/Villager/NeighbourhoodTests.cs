/*
 * Tests the neighbour recruitment office's cooldown timeline and its save round trip. The
 * Recruitment helper builds a settings template and copies it into a fresh instance. It then
 * registers that instance on a new NeighbourhoodManager and calls Init. Each test first calls
 * Folk.Clock and Folk.Kingdom, then moves time by raising the clock's OnAmountOfDaysPassed event
 * with a day count.
 */
using Kingdom.Run.Neighbourhood;
using Kingdom.Run.Neighbourhood.Neighbour;
using Kingdom.Run.Timing;
using UnityEngine;
using Xunit;

namespace Kingdom.Tests.Villager
{
    public class NeighbourhoodTests : WorldTest
    {
        /// <summary>The recruitment office as NeighbourhoodManager.Init builds it, with an empty pool.</summary>
        private static NeighbourRecruitment Recruitment(int firstCooldown, string cooldownFormula, int proposalTimer)
        {
            NeighbourhoodManager hood = new GameObject("Neighbourhood").AddComponent<NeighbourhoodManager>();
            Folk.Prop(hood, "NeighbourOwner", World.Set(ScriptableObject.CreateInstance<NeighboursOwner>(), "recruitmentPool", new NeighboursPool()));
            NeighbourRecruitmentCooldownSetting cooldown = new NeighbourRecruitmentCooldownSetting();
            World.Set(cooldown, "firstCooldown", firstCooldown);
            World.Set(cooldown, "cooldownFormula", Folk.Formula(cooldownFormula));
            World.Set(cooldown, "newRecruitmentProposalTimer", proposalTimer);
            NeighbourRecruitmentSettings settings = World.Set(ScriptableObject.CreateInstance<NeighbourRecruitmentSettings>(), "cooldownSetting", cooldown);
            // The recruit and reroll costs are constant formulas, 10 and 5; no test here checks
            // them.
            World.Set(settings, "recruitCost", World.Set(new NeighbourRecruitmentRecruitCost(null, 0, false), "recruitFormula", Folk.Formula("10")));
            World.Set(settings, "rerollCost", World.Set(new NeighbourRecruitmentRerollCost(null, 0, false), "rerollFormula", Folk.Formula("5")));
            NeighbourRecruitment template = World.Set(ScriptableObject.CreateInstance<NeighbourRecruitment>(), "recruitmentSettings", settings);
            World.Set(template, "femaleRecruitmentSlot", new RecruitmentSlot());
            World.Set(template, "maleRecruitmentSlot", new RecruitmentSlot());
            NeighbourRecruitment recruitment = ScriptableObject.CreateInstance<NeighbourRecruitment>();
            // The office under test is a fresh instance filled from the template through Copy. The
            // template itself is never initialised.
            recruitment.Copy(template);
            Folk.Prop(hood, "NeighbourRecruitment", recruitment);
            recruitment.Init();
            return recruitment;
        }

        [Fact]
        public void Recruitment_opens_after_the_first_cooldown_and_closes_again_after_a_recruit()
        {
            TimeManager clock = Folk.Clock();
            Folk.Kingdom();
            // The first cooldown is 365 days, each later cooldown is the constant formula 100, and
            // a proposal lasts 30 days.
            NeighbourRecruitment recruitment = Recruitment(365, "100", 30);
            Assert.False(recruitment.IsRecruitmentAvailable);

            // 364 days leave one day of the 365-day cooldown, so recruitment stays closed; the
            // next single day opens it.
            Folk.Raise(clock, "OnAmountOfDaysPassed", 364);
            Assert.False(recruitment.IsRecruitmentAvailable);
            Folk.Raise(clock, "OnAmountOfDaysPassed", 1);
            Assert.True(recruitment.IsRecruitmentAvailable);
            // Ten days after opening, the 30-day proposal timer has counted down to 20.
            Folk.Raise(clock, "OnAmountOfDaysPassed", 10);
            Assert.Equal(20, recruitment.NewProposalTimer);

            // Raising the male slot's recruited event must close recruitment and restart the
            // cooldown from the formula, giving 100 days rather than the first 365.
            Folk.Raise(recruitment.MaleRecruitmentSlot, "OnNeighbourRecruited");

            Assert.Equal((false, 100), (recruitment.IsRecruitmentAvailable, recruitment.RecruitmentCooldown));
        }

        [Fact]
        public void Recruitment_with_empty_slots_is_saved_and_loaded()
        {
            TimeManager clock = Folk.Clock();
            Folk.Kingdom();
            NeighbourRecruitment recruitment = Recruitment(365, "100", 30);
            // Five days off the first cooldown leave 360. That value has to survive a Serialize
            // then Deserialize on the same instance, and a slot that was never filled must not
            // come back flagged MustBeReset.
            Folk.Raise(clock, "OnAmountOfDaysPassed", 5);

            recruitment.Deserialize(recruitment.Serialize());

            Assert.Equal((360, false), (recruitment.RecruitmentCooldown, recruitment.FemaleRecruitmentSlot.MustBeReset));
        }
    }
}
