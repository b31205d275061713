/*
 * Covers marriage between two residents. TryMarry joins them into one family, or returns null when
 * the pair may not marry, and BreakUp splits the family again. A married couple also reacts to the
 * clock: it earns resources by its affection and lives couple events. Each test starts the clock
 * and the kingdom through Folk before making residents, and moves time by raising the clock's day
 * events directly.
 */
using Kingdom.Run.Couple;
using Kingdom.Application.Generic;
using Kingdom.Run.Couple.Affection;
using Kingdom.Run.Couple.CoupleEvent;
using Kingdom.Run.Resource;
using UnityEngine;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Xunit;

using Resource = Kingdom.Run.Resource.Resource;

namespace Kingdom.Tests.Villager
{
    public class CoupleTests : WorldTest
    {
        [Fact]
        public void Two_adults_marry_into_one_family_and_part_on_a_break_up()
        {
            Folk.Clock();
            Folk.Kingdom();
            Run.Villager.Villager ann = Folk.Resident("Ann");
            Run.Villager.Villager bob = Folk.Resident("Bob", female: false);

            // Bob is passed first and becomes the couple's Owner, yet the expected id is AnnBob.
            MarriedCouple couple = MarriedCouple.TryMarry(bob, ann, 0.5f);

            Assert.Same(ann.Family, bob.Family);
            Assert.Equal((bob, ann), (couple.Owner, couple.Partner));
            Assert.Equal("AnnBob", couple.Id);
            Assert.Equal(0.5f, couple.CoupleAffection.GetAffection());

            // After the break-up each partner must be in a family of their own, so the Same check
            // above turns into NotSame.
            couple.BreakUp(MarriedCouple.EBreakUpSource.Player);

            Assert.NotSame(ann.Family, bob.Family);
            Assert.False(couple.IsMarried());
            Assert.Equal(new[] { ann }, bob.Legacy.ExPartners);
            // Both partners get Heartbroken, while only Bob's legacy is checked for listing Ann as
            // an ex-partner.
            Assert.True(ann.TraitsOwner.HasTrait("Heartbroken") && bob.TraitsOwner.HasTrait("Heartbroken"));
        }

        [Theory]
        [InlineData("minor")]
        [InlineData("self")]
        [InlineData("exiled")]
        [InlineData("already married")]
        public void Villagers_who_may_not_marry_stay_single(string reason)
        {
            Folk.Clock();
            Folk.Kingdom();
            Run.Villager.Villager ann = Folk.Resident("Ann");
            // For "self" Bob is Ann herself, and for "minor" he is 15 instead of the 30 used in
            // the other cases.
            Run.Villager.Villager bob = reason == "self" ? ann : Folk.Resident("Bob", reason == "minor" ? 15 : 30, female: false);
            if (reason == "exiled")
                Folk.Prop(bob, "IsExiled", true);
            if (reason == "already married")
                MarriedCouple.TryMarry(ann, bob, 0.5f);
            // The family is read after any setup marriage, so the check below only shows that the
            // refused call leaves Bob's family as it was.
            Run.Family.Family family = bob.Family;

            Assert.Null(MarriedCouple.TryMarry(ann, bob, 0.5f));
            Assert.Same(family, bob.Family);
        }

        [Fact]
        public void A_housed_couple_earns_by_its_love_level_every_production_period()
        {
            TimeManager clock = Folk.Clock();
            TownManager town = Folk.Kingdom();
            Resource heart = Folk.Resources(town, "Heart").GetResourceById("Heart");
            CoupleAffectionSettings settings = town.DatingOwner.CoupleAffectionSettings;
            // Two earning ranges with bounds 0.5 and 1, worth 1 and 3 Hearts. Init runs afterwards
            // so that the settings take up the replaced list.
            World.Set(settings, "resourceEarnedRanges", new List<CoupleAffectionSettings.ResourcesEarnRange>
            {
                World.Set(World.Set(new CoupleAffectionSettings.ResourcesEarnRange(), "range", 0.5f), "resourcesAmount", new[] { new ResourceAmount(heart, 1) }),
                World.Set(World.Set(new CoupleAffectionSettings.ResourcesEarnRange(), "range", 1f), "resourcesAmount", new[] { new ResourceAmount(heart, 3) }),
            });
            settings.Init();
            Run.Villager.Villager ann = Folk.Resident("Ann");
            Run.Villager.Villager bob = Folk.Resident("Bob", female: false);
            MarriedCouple couple = MarriedCouple.TryMarry(ann, bob, 0.4f);
            // Houses the couple's family, since the test is about a housed couple.
            Folk.House(false).ChangeFamily(ann.Family);

            // At affection 0.4 the relation level between the spouses is 2. It is checked again at
            // 4 once affection is raised.
            Assert.Equal(2, ann.SocialRelations.GetRelationWith(bob).Level);
            // Exactly one production period passes: at affection 0.4 the couple falls in the lower
            // range and earns 1 Heart.
            Folk.Raise(clock, "OnAmountOfDaysPassed", settings.DaysCountToProduceResources);
            Assert.Equal(1, town.ResourcesOwner.GetResourceById("Heart").CurrentValue);

            // Moves affection into the higher range, so the next period adds 3 Hearts and the
            // total goes from 1 to 4.
            couple.CoupleAffection.TryChangeAffection(0.9f);
            Folk.Raise(clock, "OnAmountOfDaysPassed", settings.DaysCountToProduceResources);

            Assert.Equal(4, town.ResourcesOwner.GetResourceById("Heart").CurrentValue);
            Assert.Equal(4, bob.SocialRelations.GetRelationWith(ann).Level);
        }

        [Fact]
        public void A_married_couple_lives_a_couple_event_every_event_delay()
        {
            TimeManager clock = Folk.Clock();
            TownManager town = Folk.Kingdom();
            CoupleHistorySettings settings = town.DatingOwner.CoupleHistorySettings;
            CoupleEvent kiss = World.Set(new CoupleEvent(), "eventEffects", new CoupleEventEffect[] { World.Set(new IncreaseAffectionCoupleEffect(), "sentenceLocaKeys", new[] { "Kiss" }) });
            // A critical fail bound of -1 and the same kiss event for the positive, high and
            // critical success outcomes make the kiss the expected event for this couple.
            World.Set(settings, "criticalFailMaximumValue", -1f);
            // The reference formula gives 0.5 + 1 = 1.5 for the couple's 0.5 affection.
            World.Set(settings, "coupleEventReferenceFormula", Folk.Formula("CoupleAffection + 1"));
            World.Set(settings, "positiveCoupleEvent", kiss);
            World.Set(settings, "positiveHighCoupleEvent", kiss);
            World.Set(settings, "criticalSuccessCoupleEvent", kiss);
            MarriedCouple couple = MarriedCouple.TryMarry(Folk.Resident("Ann"), Folk.Resident("Bob", female: false), 0.5f);

            // One day short of the event delay leaves affection untouched, and the single extra
            // day below triggers the event.
            Folk.Raise(clock, "OnAmountOfDaysPassed", settings.CoupleEventDelay - 1);
            Assert.Equal(0.5f, couple.CoupleAffection.GetAffection());
            Folk.Raise(clock, "OnAmountOfDaysPassed", 1);

            // The kiss raises affection from 0.5 to 0.6, compared to 3 decimals. The history then
            // holds the start line followed by the Kiss key.
            Assert.Equal(0.6f, couple.CoupleAffection.GetAffection(), 3);
            Assert.Equal(new[] { "CoupleEvent_Start", "Kiss" }, couple.CoupleHistory.HistoryLocaKeys.Select(line => line.locaKey));
        }
    }
}
