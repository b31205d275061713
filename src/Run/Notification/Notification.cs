namespace Kingdom.Run.Notification
{
    using System;
    using System.Collections;
    using Kingdom.Application.Generic.Sequence;
    using Kingdom.Application.Localisation;
    using TPLib.Debugging.Console;
    using TPLib.Debugging;
    using TPLib;
    using TMPro;
    using UnityEngine;

    /// <summary>
    /// Base class for all notifications.
    /// </summary>
    public class Notification : DynamicLocalizedMonoBehaviour
    {

        #region Variables Properties

        /// <summary>
        /// Gets a value indicating whether notifications are enabled.
        /// </summary>
        public static bool AreNotificationEnabled { get; set; } = true;

        /// <summary>
        /// Gets a value indicating whether this <see cref="Notification"/> is displayed.
        /// </summary>
        public bool IsDisplayed { get; protected set; }

        /// <summary>
        /// Gets this type of notification.
        /// </summary>
        public NotificationType Type => this.type;
        #endregion

        #region Variables Declaration
        /// <summary>
        /// Contains the required informations to build a notification.
        /// </summary>
        [SerializeField] private GenericSequence openSequence;

        /// <summary>
        /// Contains the required informations to destroy a notification.
        /// </summary>
        [SerializeField] private GenericSequence closeSequence;

        /// <summary>
        /// The delay before closing.
        /// </summary>
        [SerializeField] private float delayBeforeClosing = 2f;

        /// <summary>
        /// The type of the notification.
        /// </summary>
        [SerializeField] private NotificationType type;

        /// <summary>
        /// Reference for the canvas group component.
        /// </summary>
        [SerializeField] private CanvasGroup canvasGroup;

        [SerializeField] private TextMeshProUGUI descriptionText;
        [SerializeField] protected TextMeshProUGUI titleText;

        /// <summary>
        /// Reference to the close coroutine.
        /// </summary>
        private Coroutine delayBeforeClosingCor;

        private bool openedEventTriggered;

        /// <summary>
        /// Data about the current notification shown.
        /// </summary>
        protected INotificationContent currentContent;

        /// <summary>
        /// Called when notification is closed.
        /// </summary>
        public event Action OnNotificationClosed = delegate { };

        /// <summary>
        /// Called when notification is closing.
        /// </summary>
        public event Action OnNotificationClosing = delegate { };

        /// <summary>
        /// Called when notification is opened.
        /// </summary>
        public event Action OnNotificationOpened = delegate { };

        /// <summary>
        /// Called when notification is opening.
        /// </summary>
        public event Action OnNotificationOpening = delegate { };


        /// <summary>
        /// Gets whether the object has a close sequence.
        /// </summary>
        public bool HasCloseSequence => this.closeSequence != null;

        /// <summary>
        /// Gets whether the object has an open sequence.
        /// </summary>
        public bool HasOpenSequence => this.openSequence != null;

        #endregion

        #region Main Methods

        /// <summary>
        /// Opens the notification and displays the given text.
        /// </summary>
        /// <param name="notifContent">The data you want to link to notification.</param>
        public virtual void Open(INotificationContent notifContent)
        {
            // A second Open while displayed is ignored, so the current content stays and nothing
            // is queued here; queuing is the linker's job.
            if (this.IsDisplayed)
            {
                return;
            }

            // Content must be set before Refresh so the text and any subclass visuals read the new
            // data.
            this.currentContent = notifContent;
            this.Refresh();
            this.IsDisplayed = true;
            // Reset so a click before the open sequence finishes still raises the opened callbacks
            // once, through OnClick.
            this.openedEventTriggered = false;
            // Interactivity is restored a frame later, so the click that caused the open cannot
            // also hit this notification.
            this.StartCoroutine(this.WaitInteractable());
            // Raised after IsDisplayed is set; the linker counts open notifications from this
            // event, not from the sequence end.
            this.OnNotificationOpening.Invoke();

            if (this.HasOpenSequence)
            {
                // The close animation is paused first so it cannot finish later and mark a
                // reopened notification as closed.
                this.closeSequence?.PauseSequence();
                this.openSequence?.PlaySequence();
            }
            else
            {
                // With no open sequence the notification appears at once and the completion path
                // runs synchronously.
                this.canvasGroup.alpha = 1;
                this.OnOpenSequenceComplete();
            }
        }


        /// <summary>
        /// Closes this instance.
        /// </summary>
        public virtual void Close()
        {
            if (this.IsDisplayed)
            {
                // Stops the auto-close timer so a manual close does not run Close a second time.
                this.KillDelayCloseCoroutine();

                // Input is cut at once so clicks during the close animation are not handled.
                this.canvasGroup.interactable = false;
                this.canvasGroup.blocksRaycasts = false;

                if (this.currentContent != null)
                {
                    this.currentContent.OnNotificationClosed();
                }

                // IsDisplayed stays true until the close sequence completes, so Close can run
                // again while closing.
                this.OnNotificationClosing.Invoke();

                if (this.HasCloseSequence)
                {
                    // The open animation is paused so its completion cannot restart the auto-close
                    // timer while closing.
                    this.openSequence?.PauseSequence();
                    this.closeSequence?.PlaySequence();
                }
                else
                {
                    this.canvasGroup.alpha = 0;
                    this.OnCloseSequenceComplete();
                }
            }
        }


        /// <summary>
        /// Use with click event.
        /// </summary>
        public void OnClick()
        {
            // Covers a click before the open sequence completed, so the opened callbacks are still
            // raised exactly once.
            if (!this.openedEventTriggered)
            {
                this.openedEventTriggered = true;
                this.currentContent?.OnNotificationOpened();
                this.OnNotificationOpened.Invoke();
            }

            this.currentContent?.OnNotificationClicked();
            this.Close();
        }


        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public virtual void Refresh()
        {
            this.RefreshText();
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Called when the gamobject is destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            // Handlers are only removed when the sequence is still assigned, matching the
            // subscriptions made in Start.
            base.OnDestroy();

            if (this.HasCloseSequence)
            {
                this.closeSequence.OnComplete -= this.OnCloseSequenceComplete;
            }

            if (this.HasOpenSequence)
            {
                this.openSequence.OnComplete -= this.OnOpenSequenceComplete;
            }
        }


        /// <summary>
        /// Refreshes the text.
        /// </summary>
        protected override void RefreshText()
        {
            // Without content the previous texts are left as they are.
            if (this.currentContent is null)
            {
                return;
            }

            this.titleText.text = this.currentContent.GetTitleLocalized();
            this.descriptionText.text = this.currentContent.GetDescriptionLocalized();
        }
        /// <summary>
        /// Called on the frame of the first call to Update.
        /// </summary>
        protected virtual void Start()
        {
            // Sequences are initialised and hooked in Start, so an Open issued before the first
            // Update plays a sequence with no completion handler attached.
            this.openSequence?.Init();
            this.closeSequence?.Init();

            if (this.closeSequence != null)
            {
                this.closeSequence.OnComplete += this.OnCloseSequenceComplete;
            }

            if (this.openSequence != null)
            {
                this.openSequence.OnComplete += this.OnOpenSequenceComplete;
            }
        }


        /// <summary>
        /// Kills the delay close coroutine.
        /// </summary>
        private void KillDelayCloseCoroutine()
        {
            if (this.delayBeforeClosingCor != null)
            {
                this.StopCoroutine(this.delayBeforeClosingCor);
                this.delayBeforeClosingCor = null;
            }
        }


        /// <summary>
        /// Launches the delay close couroutine.
        /// </summary>
        private void LaunchDelayCloseCouroutine()
        {
            // Any running timer is stopped first so only one auto-close coroutine exists.
            this.KillDelayCloseCoroutine();
            this.delayBeforeClosingCor = this.StartCoroutine(this.WaitToClose());
        }


        /// <summary>
        /// Called when close sequence complete.
        /// </summary>
        private void OnCloseSequenceComplete()
        {
            // Cleared only here, after the animation, so the linker sees the slot freed only when
            // the notification is gone.
            this.IsDisplayed = false;
            this.OnNotificationClosed();
        }


        /// <summary>
        /// Called when open sequence is complete.
        /// </summary>
        private void OnOpenSequenceComplete()
        {
            // Order matters: content callbacks first, then the timer, then listeners, and the flag
            // last so OnClick does not repeat these.
            if (this.openedEventTriggered)
            {
                return;
            }

            this.currentContent?.OnNotificationOpened();
            this.LaunchDelayCloseCouroutine();
            this.OnNotificationOpened();
            this.openedEventTriggered = true;
        }


        /// <summary>
        /// Close the notification after a given delay.
        /// </summary>
        /// <returns>IEnumerator.</returns>
        private IEnumerator WaitToClose()
        {
            // Counted in scaled time, so a paused time scale also pauses the auto-close.
            yield return new WaitForSeconds(this.delayBeforeClosing);
            this.Close();
        }


        /// <summary>
        /// Makes notification interactable next frame.
        /// </summary>
        private IEnumerator WaitInteractable()
        {
            // Waits for the end of the current frame before accepting input again.
            yield return new WaitForEndOfFrame();
            this.canvasGroup.interactable = true;
            this.canvasGroup.blocksRaycasts = true;
        }

        #endregion
        /// <summary>
        /// Dev cheat to toggle notifications on/off
        /// </summary>
        [DevConsoleCommand("NotificationToggleEnabled", Options = DevConsoleCommandOptions.CheatActivationRequired)]
        public static void DBG_NotificationToggleEnabled()
        {
            // Only flips the flag; nothing shown here reads it.
            Notification.AreNotificationEnabled = !Notification.AreNotificationEnabled;

            DebugManager.Instance.LogDevConsole($"Toggle notifications, AreNotificationEnabled: " +
                $"<b>{Notification.AreNotificationEnabled}</b>.");
        }


    }
}
