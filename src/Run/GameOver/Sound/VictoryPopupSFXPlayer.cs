/*
 * Plays FMOD UI sounds for the end-of-run popup. The open sound and the gauge-end sound each pick
 * a win or lose emitter from the town's end-game state. The looping gauge-fill sound and the step
 * sounds follow events raised by the linked VictoryPopup. Those handlers are attached in Start, so
 * popup events raised before Start runs play no sound.
 */
namespace Kingdom.Run.GameOver.Sound
{
    using Kingdom.Application.Generic.Sound;
    using Kingdom.Run.Town;
    using TPLib;
    using FMODUnity;
    using UnityEngine;

    [RequireComponent(typeof(VictoryPopup))]
    public class VictoryPopupSFXPlayer : PopupDisplaySFXPlayer
    {
        #region Fields & Properties

        [SerializeField] private StudioEventEmitter winOpenEmitter;
        [SerializeField] private StudioEventEmitter loseOpenEmitter;
        [SerializeField] private StudioEventEmitter fillGaugeEmitter;
        [SerializeField] private StudioEventEmitter step1Emitter;
        [SerializeField] private StudioEventEmitter step2Emitter;
        [SerializeField] private StudioEventEmitter step3Emitter;
        [SerializeField] private StudioEventEmitter endGaugeWinEmitter;
        [SerializeField] private StudioEventEmitter endGaugeLoseEmitter;

        /// <summary>
        /// LinkedPopup cast to the popup type that RequireComponent guarantees sits on the same
        /// object.
        /// </summary>
        private VictoryPopup VictoryPopup => this.LinkedPopup as VictoryPopup;

        #endregion

        #region Methods

        protected override void TriggerOpenSFX()
        {
            // Both emitters must be assigned; if either is missing, no open sound plays, even for
            // the state whose emitter exists.
            if (this.winOpenEmitter != null && this.loseOpenEmitter != null)
            {
                SoundManager.Instance.UISFXPlayer.PlayUISFX(TownManager.Instance.EndGameState == TownManager.EnumEndGameState.Victory ? this.winOpenEmitter : this.loseOpenEmitter);
            }
        }

        private void TriggerStartFillGaugeSFX()
        {
            if (this.fillGaugeEmitter)
            {
                SoundManager.Instance.UISFXPlayer.PlayUISFX(this.fillGaugeEmitter);
            }
        }

        /// <summary>
        /// Ends the looping fill sound first, then plays the win or lose sting for the finished
        /// gauge.
        /// </summary>
        private void TriggerStopFillGaugeSFX()
        {
            if (this.fillGaugeEmitter)
            {
                SoundManager.Instance.UISFXPlayer.StopUISFX(this.fillGaugeEmitter);
            }

            // As with the open sound, the sting needs both emitters assigned.
            if (this.endGaugeWinEmitter != null && this.endGaugeLoseEmitter != null)
            {
                SoundManager.Instance.UISFXPlayer.PlayUISFX(TownManager.Instance.EndGameState == TownManager.EnumEndGameState.Victory ? this.endGaugeWinEmitter : this.endGaugeLoseEmitter);
            }
        }

        private void TriggerStepSFX(int step)
        {
            // Threshold index 1 maps to step2 and 2 to step3. Every other index, including 0 and
            // anything from 3 up, maps to step1.
            var stepEmitter = step switch
            {
                1 => this.step2Emitter,
                2 => this.step3Emitter,
                _ => this.step1Emitter
            };

            if (stepEmitter != null)
            {
                SoundManager.Instance.UISFXPlayer.PlayUISFX(stepEmitter);
            }
        }

        protected override void Start()
        {
            base.Start();

            this.VictoryPopup.OnFillPrestigeBarStarted += this.TriggerStartFillGaugeSFX;
            this.VictoryPopup.OnFillPrestigeBarStopped += this.TriggerStopFillGaugeSFX;
            this.VictoryPopup.OnPrestigeStepReached += this.TriggerStepSFX;
        }

        #endregion
    }
}
