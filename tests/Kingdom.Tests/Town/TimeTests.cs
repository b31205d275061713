/*
 * Tests the run clock that TownWorld.Time builds: a TimeManager given a number of years and a list
 * of speeds in hours per second, then initialized. Each test plays or pauses the clock and moves
 * the world on with World.Step. It then checks the dates, the days-passed events, which speed
 * ChangeSpeed keeps, and a save that goes through a JSON round trip.
 */
using Kingdom.Run.Timing;
using Xunit;

namespace Kingdom.Tests.Town
{
    public class TimeTests : WorldTest
    {
        [Fact]
        public void A_new_run_starts_paused_and_ends_its_years_later()
        {
            // Runs start on 1 January 1001, so a three-year run ends on 1 January 1004.
            TimeManager time = TownWorld.Time(years: 3);

            Assert.Equal(new DateTime(1004, 1, 1), time.EndDate);
            Assert.True(time.AvailableSpeedsList.IsPaused);
        }

        [Fact]
        public void Playing_moves_the_date_by_the_speed_and_reports_the_days_passed()
        {
            TimeManager time = TownWorld.Time(1, 48f);
            List<int> days = new List<int>();
            time.OnAmountOfDaysPassed += days.Add;

            time.Play();
            World.Step(5, 0.5f);

            // Four days are expected in all, and listeners receive them as two events of two days
            // each.
            Assert.Equal(new DateTime(1001, 1, 5), time.CurrentDate);
            Assert.Equal(new[] { 2, 2 }, days);

            // Play(false) pauses the clock, so the four one-second steps that follow must leave
            // the date where it was.
            time.Play(false);
            World.Step(4, 1f);
            Assert.Equal(new DateTime(1001, 1, 5), time.CurrentDate);
        }

        [Theory]
        [InlineData(true, false, false, 2, 2)]
        [InlineData(true, false, false, 9, 1)] // clamped to the last speed, which is for debug only
        [InlineData(true, true, false, 0, 1)]
        [InlineData(true, true, true, 0, 0)]
        [InlineData(false, false, false, 0, 1)]
        [InlineData(false, false, true, 0, 0)]
        public void The_speed_changes_only_while_playing_and_unlocked_unless_forced(bool playing, bool locked, bool force, int speed, int expected)
        {
            // Four speeds give ids 0 to 3. The last one is marked debug-only, and id 1 is made the
            // default. Init runs again after those fields are set. In every row where the request
            // is refused, the id stays at that default of 1.
            TimeManager time = TownWorld.Time(1, 12f, 24f, 48f, 480f);
            World.Set(time.AvailableSpeedsList.AvailableSpeeds[3], "onlyInDebugMode", true);
            World.Set(time.AvailableSpeedsList, "defaultSpeedId", 1);
            time.Init();
            time.Play(playing);
            time.ChangeIsLocked(locked);

            // Each row gives playing, locked, force, the requested id and the expected id. A
            // paused clock or a locked one ignores the request, and force overrides both.
            time.ChangeSpeed(speed, force);

            Assert.Equal(expected, time.AvailableSpeedsList.CurrentSpeedId);
        }

        [Fact]
        public void A_loaded_run_goes_on_from_the_saved_date_towards_the_saved_end()
        {
            TimeManager time = TownWorld.Time(2, 48f);
            time.Play();
            World.Step(3, 1f);
            time.Play(false);
            // SaveAndLoad writes the save to JSON with TypeNameHandling.Auto and reads it back, so
            // the saved state must survive real serialization.
            TimeManager.TimeManagerSerialized save = TownWorld.SaveAndLoad<TimeManager.TimeManagerSerialized>(time.Serialize());

            // Init takes the save first and Deserialize follows. The end date kept is the saved 1
            // January 1003 of a two-year run.
            time.Init(save);
            time.Deserialize(save);

            Assert.Equal(new DateTime(1001, 1, 7), time.CurrentDate);
            Assert.Equal(new DateTime(1003, 1, 1), time.EndDate);
            time.Play();
            World.Step(1, 1f);
            // At 48 hours a second, each one-second step moves the date two days. Three steps went
            // from 1 to 7 January, and this one goes on from 7 to 9 January.
            Assert.Equal(new DateTime(1001, 1, 9), time.CurrentDate);
        }
    }
}
