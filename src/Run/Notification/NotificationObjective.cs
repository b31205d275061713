/*
 * Shows an objective-complete notification with an icon, delayed confetti and box animations, a
 * stamp that shrinks into place, and an optional open sound. Open defers to the base notification,
 * whose Open calls Refresh. Refresh sets the text and icon, hides the stamp and schedules four
 * timed steps with MonoBehaviour.Invoke. RefreshText replaces the base title with a localized
 * success message built around the content's title.
 */
namespace Kingdom.Run.Notification
{
    using DG.Tweening;
    using Kingdom.Application.Generic.Sound;
    using TPLib.Localization;
    using TPLib;
    using UnityEngine.UI;
    using UnityEngine;

    /// <summary>
    /// Notification for displaying objectives on screen.
    /// </summary>
    public class NotificationObjective : Notification
    {
        #region Variables Declaration

        /// <summary>
        /// The stamp is hidden until scaleStampDelay seconds after Refresh, then tweens from
        /// stampBaseScale to stampFinalScale; with the defaults it shrinks from 1 to 0.3 over 0.5
        /// seconds.
        /// </summary>
        [SerializeField] private float scaleStampDelay = 0.5f;
        [SerializeField] private float stampBaseScale = 1f;
        [SerializeField] private float stampFinalScale = 0.3f;
        [SerializeField] private float stampScaleDuration = 0.5f;

        [SerializeField] private Image imageIcon;

        /// <summary>
        /// Each animation delay is in seconds from Refresh; with the defaults the box and left
        /// confetti start together at 0.5 s and the right confetti at 1 s.
        /// </summary>
        [SerializeField] private float animBoxDelay = 0.5f;
        [SerializeField] private Animator animatorBox;

        [SerializeField] private float animConfettisLeftDelay = 0.5f;
        [SerializeField] private Animator animatorConfettisLeft;

        [SerializeField] private float animConfettisRightDelay = 1f;
        [SerializeField] private Animator animatorConfettisRight;

        [SerializeField] private Transform transStamp;

        [SerializeField] private FMODUnity.StudioEventEmitter openEmitter;

        #endregion

        #region Variables Declaration
        /// <summary>
        /// Animator names.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// The animation notification confettis
            /// </summary>
            public const string AnimationNotificationConfettis = "Animation NotificationConfettis";
            /// <summary>
            /// The animation box
            /// </summary>
            public const string AnimationBox = "Animation NotificationBox";
        }
        #endregion

        #region Main Methods

        /// <summary>
        /// Opens the notification and displays the given text.
        /// </summary>
        /// <param name="notifContent">The notif content.</param>
        public override void Open(INotificationContent notifContent)
        {
            base.Open(notifContent);

            // A missing emitter simply means no opening sound.
            if (this.openEmitter != null)
            {
                TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(this.openEmitter);
            }
        }


        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            this.RefreshIcon();

            // Hiding the stamp here lets ScaleStamp reveal it only once its delay has elapsed.
            this.transStamp.gameObject.SetActive(false);

            // Each name is resolved when the timer fires, so these methods must remain
            // parameterless instance methods.
            this.Invoke(nameof(this.PlayAnimationConfettisLeft), this.animConfettisLeftDelay);
            this.Invoke(nameof(this.PlayAnimationConfettisRight), this.animConfettisRightDelay);
            this.Invoke(nameof(this.PlayAnimationBox), this.animBoxDelay);
            this.Invoke(nameof(this.ScaleStamp), this.scaleStampDelay);
        }


        /// <summary>
        /// Refreshes the icon.
        /// </summary>
        protected void RefreshIcon()
        {
            if (this.currentContent == null)
            {
                return;
            }

            this.imageIcon.sprite = this.currentContent.GetIcon();

            // Resizes the image to the sprite's pixel size, so icons of different sizes are not
            // stretched to one frame.
            this.imageIcon.SetNativeSize();
        }


        /// <summary>
        /// Refreshes the text.
        /// </summary>
        protected override void RefreshText()
        {
            // This check is required because the title line below dereferences currentContent
            // after the base call.
            if (this.currentContent == null)
            {
                return;
            }

            base.RefreshText();

            // This overwrites the plain title set by the base class; the localized title becomes
            // the format argument of the success string.
            this.titleText.text = Localizer.Format("ObjectivePopup_NotificationSuccess", this.currentContent.GetTitleLocalized());
        }
        #endregion

        #region Animations

        /// <summary>
        /// Plays the animation confettis left.
        /// </summary>
        private void PlayAnimationConfettisLeft()
        {
            this.animatorConfettisLeft.Play(Constants.AnimationNotificationConfettis);
        }


        /// <summary>
        /// Plays the animation confettis right.
        /// </summary>
        private void PlayAnimationConfettisRight()
        {
            this.animatorConfettisRight.Play(Constants.AnimationNotificationConfettis);
        }


        /// <summary>
        /// Plays the animation box.
        /// </summary>
        private void PlayAnimationBox()
        {
            this.animatorBox.Play(Constants.AnimationBox);
        }


        /// <summary>
        /// Scales the stamp.
        /// </summary>
        private void ScaleStamp()
        {
            this.transStamp.gameObject.SetActive(true);
            // Resetting the scale each time makes repeated opens restart from the base size rather
            // than the previous tween's end size.
            this.transStamp.localScale = Vector3.one * this.stampBaseScale;

            // OutBack briefly overshoots the final scale before settling on it.
            this.transStamp.DOScale(this.stampFinalScale, this.stampScaleDuration).SetEase(Ease.OutBack);
        }
        #endregion
    }
}
