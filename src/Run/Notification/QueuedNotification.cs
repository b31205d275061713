namespace Kingdom.Run.Notification
{
    /// <summary>
    /// The structure used in the queue of notifications displayed sequentially.
    /// </summary>
    public class QueuedNotification
    {
        /// <summary>
        /// Gets or sets the notification's displayed content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        public INotificationContent Content { get; set; }

        /// <summary>
        /// Gets or sets the notification's type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public NotificationType Type { get; set; }
    }
}
