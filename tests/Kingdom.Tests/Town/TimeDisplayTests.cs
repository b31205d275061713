/*
 * Builds the time HUD's readouts and toggles on a test clock and checks that their text, colours
 * and toggle states follow the clock's date, pause, speed and lock. Readout and Toggle set each
 * component's serialized fields inside TownWorld.Loaded's callback before the clock runs. The date
 * readouts are then read back through their timeText field.
 */
using Kingdom.Run.Timing;
using Kingdom.Run.Timing.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Kingdom.Tests.Town
{
    /// <summary>
    /// The time HUD: the date readouts and the pause/speed toggles, built as the HUD prefab holds them.
    /// </summary>
    public class TimeDisplayTests : WorldTest
    {
        /// <summary>
        /// Three distinct colours, so each assertion tells the locked, unlocked and paused states
        /// apart.
        /// </summary>
        static readonly Color Locked = Color.red, Unlocked = Color.white, Paused = Color.green;

        static T Readout<T>() where T : TimeHUD => TownWorld.Loaded<T>(hud =>
        {
            World.Set(hud, "timeText", hud.gameObject.AddComponent<TextMeshProUGUI>());
            World.Set(hud, "lockedColor", Locked);
            World.Set(hud, "unlockedColor", Unlocked);
            // The year readout gets no pause colour and, per the first test, shows the unlocked
            // colour while the clock is paused.
            if (!(hud is YearHUD))
                World.Set(hud, "pauseColor", Paused);
        });

        static TextMeshProUGUI Text(TimeHUD hud) => World.Get<TextMeshProUGUI>(hud, "timeText");

        [Fact]
        public void The_date_readouts_follow_the_clock_and_show_its_pause_and_lock()
        {
            TimeManager time = TownWorld.Time(1, 24f);
            DayHUD day = Readout<DayHUD>();
            MonthHUD month = Readout<MonthHUD>();
            YearHUD year = Readout<YearHUD>();
            CanvasGroup buttons = TownWorld.Loaded<TimeHUDSpeedButtons>(b => World.Set(b, "buttonsCanvasGroup", b.gameObject.AddComponent<CanvasGroup>())).GetComponent<CanvasGroup>();
            World.Step();

            // The clock starts paused on day 1 of month 1, so day and month show the pause colour;
            // the month and year texts are keys rather than words.
            Assert.Equal(new[] { "01", "Time_Month_1", "Time_YearHUD" }, new[] { Text(day).text, Text(month).text, Text(year).text });
            Assert.Equal(new[] { Paused, Paused, Unlocked }, new[] { Text(day).color, Text(month).color, Text(year).color });

            time.Play();
            // Stepping the running clock carries it into month 2; while it runs, day and month
            // show the unlocked colour.
            World.Step(40, 1f);
            Assert.Equal(new[] { Unlocked, Unlocked }, new[] { Text(day).color, Text(month).color });
            time.Play(false);

            Assert.Equal(2, time.CurrentDate.Month);
            Assert.Equal(time.CurrentDate.Day.ToString("00"), Text(day).text);
            Assert.Equal("Time_Month_2", Text(month).text);
            Assert.Equal(Paused, Text(day).color);

            // Locking turns every readout to the locked colour and makes the speed buttons' canvas
            // group neither interactable nor raycast-blocking.
            time.ChangeIsLocked(true);
            Assert.Equal(new[] { Locked, Locked, Locked }, new[] { Text(day).color, Text(month).color, Text(year).color });
            Assert.False(buttons.interactable);
            Assert.False(buttons.blocksRaycasts);

            // Unlocking restores the paused colours and makes the buttons interactable again.
            time.ChangeIsLocked(false);
            Assert.Equal(new[] { Paused, Paused, Unlocked }, new[] { Text(day).color, Text(month).color, Text(year).color });
            Assert.True(buttons.interactable);
        }

        /// <summary>A toggle of the HUD's group, wired to its component as the prefab's persistent listener.</summary>
        static Toggle Toggle<T>(ToggleGroup group, bool isOn, Action<T, Toggle> wire) where T : MonoBehaviour
        {
            Toggle toggle = null;
            // The toggle is assigned inside the callback and returned after Loaded, so this helper
            // needs Loaded to have run the callback by then.
            TownWorld.Loaded<T>(component =>
            {
                toggle = component.gameObject.AddComponent<Toggle>();
                toggle.group = group;
                toggle.isOn = isOn;
                wire(component, toggle);
            });
            return toggle;
        }

        [Fact]
        public void The_speed_toggles_resume_and_set_the_speed_the_pause_toggle_pauses_and_both_follow_the_clock()
        {
            // Three speeds with indices 0 to 2, one per speed toggle; the pause toggle starts on
            // and the speed toggles off, all in one group.
            TimeManager time = TownWorld.Time(1, 12f, 24f, 48f);
            ToggleGroup group = new GameObject("SpeedToggles").AddComponent<ToggleGroup>();
            Toggle pause = Toggle<PauseToggle>(group, true, (p, t) => { World.Set(p, "pauseToggle", t); t.onValueChanged.AddListener(p.OnPauseToggle); });
            Toggle[] speeds = Enumerable.Range(0, 3).Select(i => Toggle<TimeToggle>(group, false, (s, t) =>
            {
                World.Set(World.Set(s, "timeToggle", t), "speedIndex", i);
                t.onValueChanged.AddListener(s.OnSpeedToggle);
            })).ToArray();
            GameObject pausePanel = new GameObject("PausePanel");
            TownWorld.Loaded<PausePanelDisplay>(panel => World.Set(World.Set(panel, "pauseDisplay", pausePanel), "stripes", new Image[0]));
            World.Step();
            // With the clock paused and the pause toggle on, the pause panel is shown.
            Assert.True(pausePanel.activeSelf);

            // Turning on the third toggle selects speed 2 and unpauses; sharing the group turns
            // the pause toggle off, and the panel hides.
            speeds[2].isOn = true;

            Assert.False(time.AvailableSpeedsList.IsPaused);
            Assert.Equal(2, time.AvailableSpeedsList.CurrentSpeedId);
            Assert.False(pause.isOn);
            Assert.False(pausePanel.activeSelf);

            // A shortcut slows time down: the toggles show the new speed.
            time.TryDecreaseSpeed();
            Assert.Equal(new[] { false, true, false }, speeds.Select(toggle => toggle.isOn));

            // Pausing through the toggle clears every speed toggle while keeping speed 1 for the
            // resume.
            pause.isOn = true;
            Assert.True(time.AvailableSpeedsList.IsPaused);
            Assert.All(speeds, toggle => Assert.False(toggle.isOn));
            Assert.True(pausePanel.activeSelf);

            // Resumed by the keyboard: the speed it goes on at is shown again.
            time.Play();
            Assert.False(pause.isOn);
            Assert.Equal(new[] { false, true, false }, speeds.Select(toggle => toggle.isOn));
            Assert.Equal(1, time.AvailableSpeedsList.CurrentSpeedId);
        }
    }
}
