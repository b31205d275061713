/*
 * Runs the in-game calendar. Init sets the start and end dates, or keeps those loaded by
 * Deserialize. Play starts or stops a coroutine that advances CurrentDate in steps scaled by the
 * current speed, and day, month and year events fire as the date crosses those boundaries. Pause
 * and speed state live in the shared AvailableSpeedsList, which this class drives from input
 * shortcuts and UI calls, and IsLocked blocks those changes unless forced. When CurrentDate passes
 * EndDate the loop ends and the victory popup opens.
 */
using Framework;
using Framework.Save;
using Kingdom.Application;
using Kingdom.Application.Generic;
using Kingdom.Application.Input;
using Kingdom.Application.RunSettings;
using Kingdom.Run.Town;
using Sirenix.Serialization;
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using TPLib;
using TPLib.Debugging;
using TPLib.Log;
using UnityEngine;


#pragma warning disable 0414
#pragma warning disable 0169

namespace Kingdom.Run.Timing
{
    public class TimeManager : Manager<TimeManager>, ISerializable
    {
        public static class Constants
        {
            /// <summary>
            /// Fixed year length used when converting remaining days into years.
            /// </summary>
            public const int YearDuration = 365;

            public static class DateStringFormat
            {
                public const string DefaultFormat = "d MMMM yyyy";
            }
        }

        public class TimeManagerSerialized : ISerializedData
        {
            public DateTime CurrentDate { get; set; }
            public DateTime EndDate { get; set; }
        }


        /// <summary>
        /// Real seconds between ticks. It also multiplies the step size, so the in-game rate stays
        /// HoursPerSec and this value only sets how coarse each step is.
        /// </summary>
        [SerializeField]
        [Range(0.01f, 10f)]
        private float timeRefreshFrequency = 1f;
        /// <summary>
        /// Run length in years when Run Settings do not override it.
        /// </summary>
        [SerializeField]
        [Range(1, 300)]
        private int refGameYearsDuration = 100;

        [SerializeField, UnityEngine.Tooltip("If true, uses Duration set in Run Settings, if false, uses Game Years Duration")]
        private bool overrideDurationWithRunSettings;

        [SerializeField]
        private int startingYear = 1001;

        [SerializeField]
        private AvailableSpeedsList availableSpeedsList;

        private Coroutine timeCoroutine;

        /// <summary>
        /// Receives the number of whole calendar days between the previous and new date on each
        /// tick that changes the day.
        /// </summary>
        public event Action<int> OnAmountOfDaysPassed = (int a) => { };
        public event Action OnDayChanged = ()  => { };
        public event Action OnIsLockedChanged = ()  => { };
        public event Action<DateTime> OnTimeChanged = (DateTime a) => { };
        public event Action OnMonthChanged = ()  => { };
        public event Action OnYearChanged = ()  => { };

        public AvailableSpeedsList AvailableSpeedsList => availableSpeedsList;
        public DateTime CurrentDate { get; private set; }
        public DateTime EndDate { get; set; }
        public int GameYearsDuration { get; protected set; }
        public bool IsLocked { get; protected set; }
        public int StartingYear => startingYear;


        /// <summary>
        /// Time may only resume while none of these popups is open; pausing ignores this check.
        /// </summary>
        public bool CanPlay()
        {
            return !UILinker.Instance.EventPopup.CurrentOpened && !UILinker.Instance.VictoryPopup.CurrentOpened && 
                !UILinker.Instance.DatingPopup.DatingPopupMatchResult.IsShown && !UILinker.Instance.DatingPopup.CurrentOpened;
        }

        public void ChangeSpeed(int speedIndex, bool forceChange = false)
        {
            // forceChange bypasses the lock here and is passed on, so it also bypasses the pause
            // check in ChangeSpeedId.
            if (IsLocked == true && forceChange == false)
            {
                return;
            }

            this.Log($"Try to change the time speed index {speedIndex}.");
            availableSpeedsList.ChangeSpeedId(speedIndex, forceChange);
        }

        public void Init(TimeManagerSerialized timeSave = null)
        {
            IsLocked = false;
            // Sets en-US as the default culture for all threads, so "MMMM" month names in date
            // strings come out in English.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CreateSpecificCulture("en-US");

            // If we're loading from a save file, let's just use what's inside the save file.
            if (timeSave == null)
            {
                InitGameDuration();

                // A fresh run starts on 1 January of StartingYear. For example, 1001 with 100
                // years ends on 1 January 1101.
                this.CurrentDate = new DateTime(StartingYear, 1, 1);
                this.Log("Init date at: " + this.CurrentDate.ToString("d MMMM yyyy"));
                this.EndDate = CurrentDate.AddYears(GameYearsDuration);
                this.Log($"This game will last {GameYearsDuration} years and end on the {EndDate.ToString("d MMMM yyyy")}.");
            }

            // Runs in both cases, leaving time paused at the default speed.
            availableSpeedsList.Init();
        }

        public void Play(bool isPlaying = true)
        {
            // Returns if already in the requested state, for example Play(true) while running, or
            // when locked.
            if (availableSpeedsList.IsPaused == !isPlaying || IsLocked == true)
            {
                return;
            }
            if (isPlaying == true && CanPlay() == false)
            {
                return;
            }

            this.Log("Time update: " + (isPlaying == true ? "Play" : "Pause") + ".");
            // The pause change is applied first, and the branch below then reads the updated
            // IsPaused.
            availableSpeedsList.ChangePause(!isPlaying);

            if(availableSpeedsList.IsPaused == false)
            {
                // The handle is kept so the pause branch can stop this same coroutine.
                timeCoroutine = StartCoroutine(TimeUpdate());
            }
            else
            {
                StopCoroutine(timeCoroutine);
                timeCoroutine = null;
            }
        }

        /// <summary>
        /// OnIsLockedChanged is raised only on an actual change.
        /// </summary>
        public void ChangeIsLocked(bool newIsLocked)
        {
            if(IsLocked == newIsLocked)
            {
                return;
            }

            IsLocked = newIsLocked;
            OnIsLockedChanged();
        }

        /// <summary>
        /// Unforced, so this is ignored while paused. At the lowest speed the clamped index equals
        /// the current one and nothing changes.
        /// </summary>
        public void TryDecreaseSpeed()
        {
            if (this.IsLocked == true)
            {
                return;
            }

            availableSpeedsList.ChangeSpeedId(this.AvailableSpeedsList.CurrentSpeedId - 1);
        }

        /// <summary>
        /// Same rules as TryDecreaseSpeed: ignored while paused, and a no-op at the highest speed.
        /// </summary>
        public void TryIncreaseSpeed()
        {
            if (this.IsLocked == true)
            {
                return;
            }

            availableSpeedsList.ChangeSpeedId(this.AvailableSpeedsList.CurrentSpeedId + 1);
        }

        protected override void Awake()
        {
            base.Awake();
            // If the base Awake leaves _IsValid false, no input handlers are hooked.
            if (_IsValid == false)
            {
                return;
            }

            if (InputActionManager.Exist() == true)
            {
                InputActionManager.Instance.OnIncreaseSpeedPerformed += TryIncreaseSpeed;
                InputActionManager.Instance.OnDecreaseSpeedPerformed += TryDecreaseSpeed;
                InputActionManager.Instance.OnSpeedChangedPerformed += TryChangingSpeedWithShortcut;
                InputActionManager.Instance.OnPausePlayPerformed += PlayOrPause;
            }
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (InputActionManager.Exist() == true)
            {
                InputActionManager.Instance.OnIncreaseSpeedPerformed -= TryIncreaseSpeed;
                InputActionManager.Instance.OnDecreaseSpeedPerformed -= TryDecreaseSpeed;
                InputActionManager.Instance.OnSpeedChangedPerformed -= TryChangingSpeedWithShortcut;
                InputActionManager.Instance.OnPausePlayPerformed -= PlayOrPause;
            }
        }

        /// <summary>
        /// Pauses time, then reports an exception from an OnAmountOfDaysPassed handler to the dev
        /// console and the log, with the current date, message, origin, type and stack trace.
        /// </summary>
        private void CatchOnAmountOfDaysPassedError(Exception e)
        {
            // Pause the game
            Play(false);

            // Split always yields at least one piece, so the origin is the stack trace text before
            // its first '('.
            string[] funcNameSplit = e.StackTrace.Split('(');
            StringBuilder errorBuilder = new StringBuilder();
            errorBuilder.Append($"#TimerError# on AmountOfDaysPassed ({CurrentDate.ToString("d MMMM yyyy")})");
            errorBuilder.AppendNotEmptyNewLine("Message: " + e.Message, e.Message);
            errorBuilder.AppendNotEmptyNewLine("Origin: " + (funcNameSplit.Length > 0 ? funcNameSplit[0] : e.StackTrace), (funcNameSplit.Length > 0 ? funcNameSplit[0] : e.StackTrace).Replace("  at ", ""));
            errorBuilder.AppendNotEmptyNewLine("Exception: " + e.GetType().ToString(), e.GetType().ToString());
            errorBuilder.AppendNotEmptyNewLine("StackTrace: " + e.StackTrace, e.StackTrace);
            // This is usefull if we didn't enter inside the debugger view.
            if (DebugManager.DebugMode == true)
            {
                TPSingleton<DebugManager>.Instance.ConsoleVisible = true;
            }
            TPSingleton<DebugManager>.Instance.LogDevConsoleError(errorBuilder.ToString());

            this.Log(errorBuilder.ToString(), CLogLevel.Error);
        }

        private void TryChangingSpeedWithShortcut(int newSpeedIndex)
        {
            if (IsLocked == true || CanPlay() == false)
            {
                return;
            }

            // ChangeSpeedId refuses changes while paused, so play resumes first. If Play is
            // refused, the speed change that follows is refused as well.
            if(AvailableSpeedsList.IsPaused == true)
            {
                Play();
            }

            ChangeSpeed(newSpeedIndex);
        }

        private void PlayOrPause()
        {
            // When paused, this calls Play(true) to resume; when running, it calls Play(false) to
            // pause.
            Play(this.availableSpeedsList.IsPaused);
        }

        private void InitGameDuration()
        {
            GameYearsDuration = refGameYearsDuration;
            if (overrideDurationWithRunSettings == true && RunSettingsManager.Exist() == true)
            {
                // The override applies only when the flag is set and a RunSettingsManager exists.
                GameYearsDuration = RunSettingsManager.Instance.RunSettings.RunDuration.MaxDuration;
            }
        }

        /// <summary>
        /// Each pass reports any day change from the previous step, broadcasts the current date,
        /// waits, then advances the date. At 12 hours/sec with a 1 s frequency, each tick adds 12
        /// hours, so the day changes every second tick.
        /// </summary>
        private IEnumerator TimeUpdate()
        {
            DateTime oldDate = CurrentDate;

            while (this.CurrentDate <= EndDate)
            {
                // On the first pass the date is compared with itself, so no day events fire right
                // after resuming.
                if (CurrentDate.DayOfYear != oldDate.DayOfYear)
                {
                    OnDayChanged();
                    this.Log("Date: " + CurrentDate.ToString("d MMMM yyyy"));
                    try
                    {
                        // Both dates are cut to midnight before subtracting, so going from 1 Jan
                        // 18:00 to 3 Jan 06:00 reports 2 days, not 1.5.
                        OnAmountOfDaysPassed(Mathf.FloorToInt((float)(new DateTime(CurrentDate.Year, CurrentDate.Month, CurrentDate.Day) - new DateTime(oldDate.Year, oldDate.Month, oldDate.Day)).TotalDays));
                    }
                    // We catch exception from every functions plugged to the delegate/action/event.
                    catch (Exception e)
                    {
                        // If one subscriber throws, the subscribers after it in the same
                        // invocation do not run for this tick.
                        CatchOnAmountOfDaysPassedError(e);
                    }
                }
                OnTimeChanged(CurrentDate);
                yield return new WaitForSeconds(timeRefreshFrequency);
                oldDate = CurrentDate;
                // The speed is read on every tick, so a speed change applies from the next step.
                // At 12 hours/sec with a 0.5 s frequency, each tick adds 6 hours.
                CurrentDate = CurrentDate.AddHours(timeRefreshFrequency * availableSpeedsList.AvailableSpeeds[availableSpeedsList.CurrentSpeedId].HoursPerSec);
                // Month and year events fire right after the step. The day events for that same
                // step run at the top of the next loop pass.
                if(CurrentDate.Month != oldDate.Month)
                {
                    OnMonthChanged();
                }
                if(CurrentDate.Year != oldDate.Year)
                {
                    OnYearChanged();
                }
            }

            // Reached only once CurrentDate is later than EndDate.
            TownManager.Instance.OpenVictoryPopup(false);
            if (Verbose == true)
            {
                this.Log("Game's over. You exceed the end date (" + this.EndDate.ToString("d MMMM yyyy") + ").", CLogLevel.Error);
            }
        }

        public void Deserialize(ISerializedData serializedData)
        {
            TimeManagerSerialized timeManagerSerializedData = serializedData as TimeManagerSerialized;

            // GameYearsDuration is recomputed from settings, while EndDate is taken from the save
            // rather than derived from that duration.
            InitGameDuration();

            this.CurrentDate = timeManagerSerializedData.CurrentDate;
            this.Log("Loaded date at: " + this.CurrentDate.ToString("d MMMM yyyy"));
            this.EndDate = timeManagerSerializedData.EndDate;
            this.Log($"Loaded end date the run will last {GameYearsDuration} years and end on the {EndDate.ToString("d MMMM yyyy")}.");
        }

        public ISerializedData Serialize()
        {
            // Only the two dates are saved; the speed and pause state are not part of this data.
            return new TimeManagerSerialized()
            {
                CurrentDate = this.CurrentDate,
                EndDate = this.EndDate
            };
        }
    }
}
