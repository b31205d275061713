namespace Kingdom.Run.Notification
{
    using Kingdom.Application.Save;
    using Sirenix.OdinInspector;
    using System.Collections.Generic;
    using TPLib;
    using UnityEngine;

    /// <summary>
    /// Links all the notifications in the game.
    /// Initialize them and keep a reference on all of them.
    /// </summary>
    public class NotificationsLinker : SerializedMonoBehaviour
    {
        #region Variables Declaration

        /// <summary>
        /// Contains the referenced notifications.
        /// </summary>
        [SerializeField] private Notification[] refNotifications;

        /// <summary>
        /// Dictionnary of all notifications added to the Notification Linker.
        /// </summary>
        private Dictionary<string, Notification> dicoNotifications = new Dictionary<string, Notification>();

        /// <summary>
        /// The queue of notifications waiting to be opened.
        /// All of them are shown one by one.
        /// </summary>
        private Queue<QueuedNotification> notificationsQueue = new Queue<QueuedNotification>();

        #endregion
        #region Variables Properties

        /// <summary>
        /// The amount of notififations that are opened.
        /// </summary>
        public int OpenedNotificationsNb { get; protected set; }

        #endregion

        #region Main Methods

        /// <summary>
        /// Displays the specified notification with the informations linked to it.
        /// </summary>
        /// <param name="notifContent">The informations linked to notification.</param>
        /// <param name="notificationType">Type of the notification.</param>
        public void Display(INotificationContent notifContent, NotificationType notificationType)
        {
            // Unknown or null types return null and the request is dropped without queuing.
            var notif = this.GetNotificationByType(notificationType);

            if (notif != null)
            {
                // Only one notification shows at a time; while the count is above zero further
                // requests wait in arrival order.
                if (this.OpenedNotificationsNb == 0)
                {
                    notif.Open(notifContent);
                }
                else
                {
                    // Type is stored rather than the instance, so the lookup is repeated when the
                    // item is dequeued.
                    this.notificationsQueue.Enqueue(new QueuedNotification { Content = notifContent, Type = notificationType });
                }
            }
        }

        /// <summary>
        /// Displays the specified notification queue.
        /// </summary>
        /// <param name="queuedNotification">The queued notification.</param>
        public void Display(QueuedNotification queuedNotification)
        {
            this.Display(queuedNotification.Content, queuedNotification.Type);
        }

        /// <summary>
        /// Gets the notification by its type
        /// </summary>
        /// <param name="notifType">Type of the notif.</param>
        /// <returns>Notification.</returns>
        public Notification GetNotificationByType(NotificationType notifType)
        {
            if (notifType == null)
            {
                return null;
            }

            if (this.dicoNotifications.ContainsKey(notifType.Id))
            {
                return this.dicoNotifications[notifType.Id];
            }

            return null;
        }


        /// <summary>
        /// Checks if all notifications are closed.
        /// </summary>
        protected void CheckNotificationClosed()
        {
            // Runs once per completed close; paired with the increment on opening, it keeps the
            // count at zero when nothing is shown.
            this.OpenedNotificationsNb--;

            if (this.notificationsQueue.Count > 0)
            {
                // The count is already decremented, so the dequeued item opens right away rather
                // than being queued again.
                this.Display(this.notificationsQueue.Dequeue());
            }
        }

        /// <summary>
        /// Close notifications if needed.
        /// </summary>
        protected void CloseDisplayedNotificationAndReset()
        {
            // The queue is emptied first so closes finishing now do not open the pending items.
            this.notificationsQueue.Clear();

            foreach (var notification in this.dicoNotifications.Values)
            {
                if (notification.IsDisplayed)
                {
                    notification.Close();
                }
            }
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Called when the script instance is being loaded.
        /// </summary>
        private void Awake()
        {
            // Counts opening events, not entries, so a second Open ignored by the notification
            // never increments.
            this.OpenedNotificationsNb = 0;

            // Add the notifications of the dictionnary
            this.dicoNotifications.Clear();

            for (int i = 0; i < this.refNotifications.Length; i++)
            {
                if (this.refNotifications[i] != null)
                {
                    // Every referenced notification is subscribed, including those whose type id
                    // duplicates an earlier one.
                    this.refNotifications[i].OnNotificationClosed += this.CheckNotificationClosed;
                    this.refNotifications[i].OnNotificationOpening += this.IncrementOpenedNotificationsNb;

                    // With a duplicate type id the first notification in the array wins the
                    // lookup.
                    if (!this.dicoNotifications.ContainsKey(this.refNotifications[i].Type.Id))
                    {
                        this.dicoNotifications.Add(this.refNotifications[i].Type.Id, this.refNotifications[i]);
                    }
                }
            }
        }


        /// <summary>
        /// Increments the opened notifications number.
        /// </summary>
        private void IncrementOpenedNotificationsNb()
        {
            this.OpenedNotificationsNb++;
        }

        /// <summary>
        /// Called when the gamobject is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            for (int i = 0; i < this.refNotifications.Length; i++)
            {
                if (this.refNotifications[i] != null)
                {
                    this.refNotifications[i].OnNotificationClosed -= this.CheckNotificationClosed;
                    this.refNotifications[i].OnNotificationOpening -= this.IncrementOpenedNotificationsNb;
                }
            }

            // Displayed notifications are closed only when some are still queued.
            if (this.notificationsQueue.Count > 0)
            {
                this.CloseDisplayedNotificationAndReset();
            }

            // Exist is checked because the save manager may be gone during shutdown.
            if (SaveManager.Exist())
            {
                SaveManager.Instance.OnBeforeSaveAndQuit -= this.CloseDisplayedNotificationAndReset;
            }
        }


        /// <summary>
        /// Called on the frame of the first call to Update.
        /// </summary>
        private void Start()
        {
            // Subscribed in Start, so the save manager instance is expected to exist by the first
            // Update.
            SaveManager.Instance.OnBeforeSaveAndQuit += this.CloseDisplayedNotificationAndReset;
        }

        #endregion
    }
}
