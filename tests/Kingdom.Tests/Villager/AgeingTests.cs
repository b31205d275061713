/*
 * Checks PhysicalAging on Folk villagers with the clock set to 1001. A teen steps up to adult when
 * the clock is moved to its sixteenth birthday and the day-changed event is raised. A serialized
 * age wins over the age a villager was built with. The age-gap rule keeps teens with teens.
 */
using Kingdom.Run.Timing;
using Kingdom.Run.Villager.Identity;
using Xunit;

namespace Kingdom.Tests.Villager
{
    public class AgeingTests : WorldTest
    {
        [Fact]
        public void A_teen_becomes_an_adult_on_the_day_it_turns_sixteen()
        {
            TimeManager clock = Folk.Clock(1001);
            PhysicalAging aging = Folk.Age(Folk.Villager("Ann"), 15);
            List<AgeStepId> steps = new List<AgeStepId>();
            aging.OnAgeStepChanged += steps.Add;
            // GetTimeBeforeAge is counted in days from the current date, and adding it gives the
            // day of the sixteenth birthday.
            DateTime birthday = clock.CurrentDate.AddDays(aging.GetTimeBeforeAge(AgeStepId.Adult));

            // Folk.SetDate moves the clock and OnDayChanged is then raised by hand. On the day
            // before the birthday, nothing may change yet.
            Folk.Raise(Folk.SetDate(clock, birthday.AddDays(-1)), "OnDayChanged");
            Assert.Equal((15, AgeStepId.Teen), (aging.Age, aging.CurrentStepId));

            Folk.Raise(Folk.SetDate(clock, birthday), "OnDayChanged");
            Assert.Equal((16, AgeStepId.Adult), (aging.Age, aging.CurrentStepId));
            // The step-changed event fires exactly once, for the adult step.
            Assert.Equal(new[] { AgeStepId.Adult }, steps);
        }

        [Fact]
        public void A_saved_age_and_birthday_come_back_on_load()
        {
            TimeManager clock = Folk.Clock(1001);
            PhysicalAging aging = Folk.Age(Folk.Villager("Ann"), 40);
            PhysicalAging.PhysicalAgingSerialized save = (PhysicalAging.PhysicalAgingSerialized)aging.Serialize();

            // The loaded villager is built at age 20, and the save must override that with 40.
            PhysicalAging loaded = Folk.Age(Folk.Villager("Ann"), 20, save);

            Assert.Equal((40, AgeStepId.Adult), (loaded.Age, loaded.CurrentStepId));
            // The same time remaining to the senior step shows that the birthday came back as well
            // as the age.
            Assert.Equal(aging.GetTimeBeforeAge(AgeStepId.Senior), loaded.GetTimeBeforeAge(AgeStepId.Senior));
            Assert.True(loaded.IsAging);
        }

        [Theory]
        [InlineData(15, 14, true)]
        [InlineData(15, 30, false)]
        [InlineData(30, 15, false)]
        [InlineData(30, 70, true)]
        public void Teens_may_only_fall_for_teens(int age, int otherAge, bool canDate)
        {
            Folk.Clock(1001);
            PhysicalAging aging = Folk.Age(Folk.Villager("Ann"), age);
            // A teen may date a teen but not an adult in either direction. Two adults may date
            // even 40 years apart.
            Assert.Equal(canDate, aging.CheckRomanceAgeGap(Folk.Age(Folk.Villager("Bob"), otherAge)));
        }
    }
}
