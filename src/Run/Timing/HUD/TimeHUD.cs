/*
 * Base for HUD elements that show the current in-game date. Start subscribes to TimeManager's lock
 * and time events and applies both once, so the element is correct before the first event. Each
 * time change stores the date and has the subclass rebuild the text through RefreshText. Lock
 * changes swap the text color. OnDestroy removes both handlers if the TimeManager still exists.
 */
using System;
using DG.Tweening;
using Kingdom.Application.Localisation;
using TMPro;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;
using UnityEngine.UI;


namespace Kingdom.Run.Timing.HUD
{
    [MovedFrom("Kingdom.Run.Timing")]
    public abstract class TimeHUD : DynamicLocalizedMonoBehaviour
    {
        public class Constants
        {
            public const string TimerIcon = "Timer";
        }

        #region MEMBERS

        [SerializeField] private TextMeshProUGUI timeText = default;
        [SerializeField] private Color lockedColor = default;
        [SerializeField] private Color unlockedColor = default;

        #endregion

        #region PROPERTIES
        /// <summary>
        /// The last date received from TimeManager; subclasses read it in RefreshText.
        /// </summary>
        protected DateTime DateTime { get; set; }
        protected TextMeshProUGUI TimeText => timeText;
        public Color UnlockedColor => unlockedColor;

        #endregion

        #region METHODS

        protected override void OnDestroy()
        {
            // TimeManager may already be gone during teardown, so the handlers are removed only
            // when it exists.
            if (TPSingleton<TimeManager>.Exist() == true)
            {
                TPSingleton<TimeManager>.Instance.OnIsLockedChanged -= RefreshTextColor;
                TPSingleton<TimeManager>.Instance.OnTimeChanged -= UpdateTimeText;
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Virtual, so subclasses can style the locked and unlocked states differently.
        /// </summary>
        protected virtual void SetLockedTextColor() => timeText.color = lockedColor;
        protected virtual void SetUnlockedTextColor() => timeText.color = unlockedColor;

        protected virtual void Start()
        {
            TPSingleton<TimeManager>.Instance.OnIsLockedChanged += RefreshTextColor;
            TPSingleton<TimeManager>.Instance.OnTimeChanged += UpdateTimeText;

            // Applied immediately because the events fire only on later changes.
            RefreshTextColor();
            UpdateTimeText(TPSingleton<TimeManager>.Instance.CurrentDate);
        }
                
        private void RefreshTextColor()
        {
            if (TPSingleton<TimeManager>.Instance.IsLocked == true)
            {
                SetLockedTextColor();
                return;
            }

            SetUnlockedTextColor();
        }

        private void UpdateTimeText(DateTime newDateTime)
        {
            DateTime = newDateTime;
            RefreshText();
        }

        #endregion
    }
}
