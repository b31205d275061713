/*
 * Shows the end-of-run screen. Open reads the town's end-game state, toggles the victory and
 * game-over holders, swaps images and sets the labels. It then credits meta money, saves, and
 * tweens the prestige bar. Each tween update unlocks any thresholds the bar has passed and raises
 * step events. Completion reveals the buttons and shows the ornament of the highest unlocked
 * threshold. The three events let a sound player follow the fill, and the description is rebuilt
 * on open, on Refresh and on every localization change.
 */
namespace Kingdom.Run.GameOver
{
    using System;
    using DG.Tweening;
    using Kingdom.Application.Generic;
    using Kingdom.Application.MetaUnlock;
    using Kingdom.Application.Option;
    using Kingdom.Application.Save;
    using Kingdom.Run.Town;
    using Kingdom.Run.Timing;
    using TPLib;
    using TPLib.Debugging.Console;
    using TPLib.Localization;
    using TPLib.Localization.Fonts;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Application = UnityEngine.Application;

    public class VictoryPopup : Kingdom.Application.Generic.Popup.Popup
    {
        #region Consts

        public static class Constants
        {
            #region Const and Readonly Declarations

            public const string PrestigeName = "Prestige";

            #endregion
        }

        #endregion

        #region Events

        /// <summary>
        /// Empty default handlers let these events be invoked even when nothing has subscribed.
        /// </summary>
        public event Action OnFillPrestigeBarStarted = () => { };

        public event Action OnFillPrestigeBarStopped = () => { };

        public event Action<int> OnPrestigeStepReached = a => { };

        #endregion

        #region Fields & Properties

        [SerializeField] private UrlLinkSettings betaTestSettings;
        [SerializeField] private PrestigeThreshold[] prestigeThreshold;
        [SerializeField] private Image prestigeBar;
        [SerializeField] private TextMeshProUGUI prestigeLabel;
        [SerializeField] private TextMeshProUGUI titleLabel;
        [SerializeField] private TextMeshProUGUI descriptionLabel;
        [SerializeField] private GameObject holderButtons;
        [SerializeField] private GameObject holderVictory;
        [SerializeField] private GameObject holderGameOver;
        [SerializeField] private Sprite[] victorySprites;
        [SerializeField] private Sprite[] gameOverSprites;
        [SerializeField] private Image[] holderImages;
        [SerializeField] private SimpleFontLocalizedParent simpleFontLocalizedParent;
        [SerializeField] private float prestigeBarDuration = 3f;
        [SerializeField] private float prestigeBarDelay = 2f;

        /// <summary>
        /// Value driven by the tween and copied to the bar's fill each update; the tween starts
        /// from whatever value it holds.
        /// </summary>
        private float currentPrestigeBar;
        /// <summary>
        /// Cached in Open so that later localization refreshes describe the same state the popup
        /// opened with.
        /// </summary>
        private TownManager.EnumEndGameState endGameState;

        public UrlLinkSettings BetaTestSettings => this.betaTestSettings;

        public TextMeshProUGUI DescriptionLabel => this.descriptionLabel;

        #endregion

        #region Methods

        public override void AddCloseEvent()
        {
        }

        public void OnPlayerFeedbackButtonClick() => Application.OpenURL(this.betaTestSettings.PlayerFeedbacksUrl);

        public void OnMainMenuButtonClick() => SceneLoader.Instance.GoBackToMainMenu();

        public void OnGalleryButtonClick() => SceneLoader.Instance.LoadMetaUnlockView();

        public void OnRestartButtonClick() => SceneLoader.Instance.StartRestartRun();

        public override void Open()
        {
            if (!this.CanOpenPopup())
            {
                return;
            }

            // The meta money gain and save below run on every Open that passes the guard.
            base.Open();

            TimeManager.Instance.Play();

            this.endGameState = TownManager.Instance.EndGameState;

            this.holderVictory.SetActive(this.endGameState == TownManager.EnumEndGameState.Victory);

            this.holderGameOver.SetActive(this.endGameState != TownManager.EnumEndGameState.Victory);

            // Thresholds need their values before AnimatePrestigeGain reads them.
            this.InitPrestigeThreshold(this.endGameState == TownManager.EnumEndGameState.Victory);

            this.GainMetaMoney();

            // Buttons stay hidden until EndPrestigeBar shows them.
            this.holderButtons.SetActive(false);

            // Any state other than these three leaves the title text unchanged.
            switch (this.endGameState)
            {
                case TownManager.EnumEndGameState.Victory:
                    this.titleLabel.text = Localizer.Get("VictoryPopup_PrestigeTitle");
                    break;

                case TownManager.EnumEndGameState.Defeat:
                    this.titleLabel.text = Localizer.Get("VictoryPopup_GameOverTitle");
                    break;

                case TownManager.EnumEndGameState.GivingUp:
                    this.titleLabel.text = Localizer.Get("VictoryPopup_GiveUpOverTitle");
                    break;
            }

            this.prestigeLabel.text = Localizer.Format("VictoryPopup_PrestigeGained", TownManager.Instance.ResourcesOwner.GetResourceById(Constants.PrestigeName).CurrentValue);

            this.RefreshText();

            // The same index reads both sprite arrays, so each needs at least as many entries as
            // holderImages.
            for (var i = 0; i < this.holderImages.Length; i++)
            {
                this.holderImages[i].sprite = this.endGameState == TownManager.EnumEndGameState.Victory ? this.victorySprites[i] : this.gameOverSprites[i];
            }

            this.AnimatePrestigeGain();

            this.simpleFontLocalizedParent?.RefreshChildren();
        }

        public override void Refresh()
        {
            this.RefreshText();
        }

        public override void RemoveCloseEvent()
        {
        }

        protected virtual void Awake()
        {
            // Paired with the removal in OnDestroy, so a destroyed popup no longer receives
            // language changes.
            Localizer.onLocalize += this.RefreshText;
        }

        /// <summary>
        /// Hook for subclasses, called after the base description text is set.
        /// </summary>
        protected virtual void RefreshDescriptionText()
        {
        }

        protected void RefreshText()
        {
            // Skips the refresh when either manager is absent, since every branch below reads
            // them.
            if (!TownManager.Exist() || !TimeManager.Exist())
            {
                return;
            }

            switch (this.endGameState)
            {
                case TownManager.EnumEndGameState.Victory:
                    // Victory shows the run's year duration. The other states count elapsed years
                    // as current year minus starting year, e.g. 1254 − 1250 = 4.
                    this.DescriptionLabel.text = Localizer.Format("VictoryPopup_TimeTitle", TimeManager.Instance.GameYearsDuration);
                    break;

                case TownManager.EnumEndGameState.Defeat:
                    this.descriptionLabel.text = Localizer.Format("VictoryPopup_GameOverDescription", TimeManager.Instance.CurrentDate.Year - TimeManager.Instance.StartingYear);
                    break;

                case TownManager.EnumEndGameState.GivingUp:
                    this.descriptionLabel.text = Localizer.Format("VictoryPopup_GiveUpDescription", TimeManager.Instance.CurrentDate.Year - TimeManager.Instance.StartingYear);
                    break;
            }

            this.RefreshDescriptionText();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Localizer.onLocalize -= this.RefreshText;
        }

        private void InitPrestigeThreshold(bool isVictory)
        {
            for (var i = 0; i < this.prestigeThreshold.Length; i++)
            {
                // Each threshold receives its own prestige value, the previous threshold's value
                // (0 for the first), and its meta money value.
                this.prestigeThreshold[i].Init(isVictory, SettingsLinker.Instance.MetaUnlockSettings.GetPrestigeValue(i),
                    i > 0 ? SettingsLinker.Instance.MetaUnlockSettings.GetPrestigeValue(i - 1) : 0, SettingsLinker.Instance.MetaUnlockSettings.GetMetaMoneyValue(i));
            }
        }

        private void GainMetaMoney()
        {
            var gainedMetaMoney = SettingsLinker.Instance.MetaUnlockSettings.GetGainedMetaMoneyValue();
            MetaUnlock.Instance.ChangeMetaMoney(gainedMetaMoney);
            // Application data is saved with the new meta money before the run file is deleted.
            SaveManager.Instance.Save(SaveManager.Instance.ApplicationSerializer);
            SaveManager.Instance.RunSerializer.DeleteRunFile();
        }

        private void AnimatePrestigeGain()
        {
            var prestigeGainedValue = TownManager.Instance.ResourcesOwner.GetResourceById(Constants.PrestigeName).CurrentValue;

            var prestigeBarFillAmount = 0f;
            var prestigeBarToFillAmount = 0f;

            this.prestigeBar.fillAmount = 0;

            // With no prestige there is no tween and no start event. EndPrestigeBar shows the
            // buttons at once, and its stop event is skipped because the value is 0.
            if (prestigeGainedValue == 0)
            {
                this.EndPrestigeBar();
                return;
            }

            this.OnFillPrestigeBarStarted.Invoke();

            // Passed thresholds add their BarPercentage to prestigeBarFillAmount. At the first
            // threshold above the gained value, the target is interpolated inside that segment.
            for (var i = 0; i < this.prestigeThreshold.Length; i++)
            {
                if (prestigeGainedValue < this.prestigeThreshold[i].PrestigeValue)
                {
                    // E.g. previous threshold 100, threshold 200, bar already at 0.3, segment ends
                    // at 0.5, gained 150: 0.3 + 50/100 × 0.2 = 0.4.
                    prestigeBarToFillAmount = prestigeBarFillAmount +
                                              ((float) (prestigeGainedValue - this.prestigeThreshold[i].PreviousPrestigeValue) /
                                               (this.prestigeThreshold[i].PrestigeValue - this.prestigeThreshold[i].PreviousPrestigeValue) *
                                               (this.prestigeThreshold[i].BarPercentage - prestigeBarFillAmount));

                    DOTween.To(() => this.currentPrestigeBar, x => this.currentPrestigeBar = x, prestigeBarToFillAmount, this.prestigeBarDuration)
                        .OnUpdate(this.UpdatePrestigeBar)
                        .OnComplete(this.EndPrestigeBar)
                        .SetDelay(this.prestigeBarDelay);

                    // Returning here skips the final-segment formula below.
                    return;
                }

                prestigeBarFillAmount = this.prestigeThreshold[i].BarPercentage;
            }

            // The gained value reached every threshold, so the target is interpolated from the
            // last threshold toward MaxPrestigeBar across the rest of the bar. E.g. last threshold
            // 300 at 0.8, max 500, gained 400: 0.8 + 100/200 × 0.2 = 0.9.
            prestigeBarToFillAmount = prestigeBarFillAmount +
                                      ((float) (prestigeGainedValue - this.prestigeThreshold[this.prestigeThreshold.Length - 1].PrestigeValue) /
                                       (SettingsLinker.Instance.MetaUnlockSettings.MaxPrestigeBar - this.prestigeThreshold[this.prestigeThreshold.Length - 1].PrestigeValue) *
                                       (1 - prestigeBarFillAmount));

            // Waits prestigeBarDelay, then tweens over prestigeBarDuration. Updates drive the bar
            // and unlocks, and completion ends the sequence.
            DOTween.To(() => this.currentPrestigeBar, x => this.currentPrestigeBar = x, prestigeBarToFillAmount, this.prestigeBarDuration)
                .OnUpdate(this.UpdatePrestigeBar)
                .OnComplete(this.EndPrestigeBar)
                .SetDelay(this.prestigeBarDelay);
        }

        private void UpdatePrestigeBar()
        {
            // The IsUnlocked check keeps each threshold from unlocking or raising its step event
            // more than once across tween updates.
            this.prestigeBar.fillAmount = this.currentPrestigeBar;
            for (var i = 0; i < this.prestigeThreshold.Length; i++)
            {
                if (this.currentPrestigeBar >= this.prestigeThreshold[i].BarPercentage && !this.prestigeThreshold[i].IsUnlocked)
                {
                    this.prestigeThreshold[i].Unlock();
                    this.OnPrestigeStepReached.Invoke(i);
                }
            }
        }

        /// <summary>
        /// Reached from the tween's completion, or directly when no prestige was gained.
        /// </summary>
        private void EndPrestigeBar()
        {
            this.holderButtons.SetActive(true);
            // Matches the start event, which is raised only when some prestige was gained.
            if (TownManager.Instance.ResourcesOwner.GetResourceById(Constants.PrestigeName).CurrentValue > 0)
            {
                this.OnFillPrestigeBarStopped.Invoke();
            }

            // Scans from the last threshold down, so only the highest unlocked one displays its
            // ornament.
            for (var i = this.prestigeThreshold.Length - 1; i >= 0; i--)
            {
                if (this.prestigeThreshold[i].IsUnlocked)
                {
                    this.prestigeThreshold[i].DisplayOrnement();
                    return;
                }
            }
        }

        #region Dev Tools

        /// <summary>
        /// Developer console commands to open or close the popup without finishing a run.
        /// </summary>
        [DevConsoleCommand("VictoryPopupOpen", Options = DevConsoleCommandOptions.DontSave)]
        public static void DBG_VictoryPopupOpen()
        {
            TownManager.Instance.OpenVictoryPopup(false);
        }

        [DevConsoleCommand("VictoryPopupClose", Options = DevConsoleCommandOptions.DontSave)]
        public static void DBG_VictoryPopupClose()
        {
            UILinker.Instance.VictoryPopup.Close();
        }

        #endregion

        #endregion
    }
}
