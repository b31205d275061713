namespace Kingdom.Run.Notification
{
    using Kingdom.Application.Generic.Sound;
    using Sirenix.OdinInspector;
    using TPLib;
    using UnityEngine;

    /// <summary>
    /// This class is responsible for playing Notification Display SFX.
    /// </summary>
    [RequireComponent(typeof(Notification))]
    public class NotificationsDisplaySFXPlayer : SerializedMonoBehaviour
    {
        #region Variables Declaration
        /// <summary>
        /// Emitter played after a notification is opened
        /// </summary>
        [SerializeField]
        private FMODUnity.StudioEventEmitter openEmitter;

        /// <summary>
        /// Emitter played when a notification is closed.
        /// </summary>
        [SerializeField]
        private FMODUnity.StudioEventEmitter closeEmitter;

        /// <summary>
        /// The close emitter.
        /// </summary>
        protected FMODUnity.StudioEventEmitter CloseEmitter => this.closeEmitter;

        #endregion
        #region Variables Properties

        /// <summary>
        /// The linked notification.
        /// </summary>
        protected Notification LinkedNotification { get; private set; }

        /// <summary>
        /// The opened emitter.
        /// </summary>
        protected FMODUnity.StudioEventEmitter OpenedEmitter => this.openEmitter;

        #endregion

        #region Main Methods

        /// <summary>
        /// Triggers the close SFX.
        /// </summary>
        protected virtual void TriggerCloseSFX()
        {
            // A missing emitter is skipped silently, so the component may be used with only one of
            // its sounds.
            if (this.closeEmitter != null)
            {
                TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(this.closeEmitter);
            }
        }


        /// <summary>
        /// Triggers the open SFX.
        /// </summary>
        protected virtual void TriggerOpenSFX()
        {
            if (this.openEmitter != null)
            {
                TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(this.openEmitter);
            }
        }


        #endregion

        #region Callbacks

        /// <summary>
        /// Called when the gamobject is destroyed.
        /// </summary>
        protected virtual void OnDestroy()
        {
            // Null when Start never ran, so there is nothing to unsubscribe.
            if (this.LinkedNotification != null)
            {
                this.LinkedNotification.OnNotificationOpening -= this.TriggerOpenSFX;
                this.LinkedNotification.OnNotificationClosing -= this.TriggerCloseSFX;
            }
        }


        /// <summary>
        /// Called on the frame of the first call to Update.
        /// </summary>
        protected virtual void Start()
        {
            // RequireComponent keeps a Notification on this object; the sound is tied to opening
            // and closing, not to the animation ends.
            this.LinkedNotification = this.GetComponent<Notification>();
            this.LinkedNotification.OnNotificationOpening += this.TriggerOpenSFX;
            this.LinkedNotification.OnNotificationClosing += this.TriggerCloseSFX;
        }
        #endregion
    }
}
