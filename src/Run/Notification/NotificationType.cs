namespace Kingdom.Run.Notification
{
    using Sirenix.OdinInspector;
    using UnityEngine;

    /// <summary>
    /// Represents a type of notification.
    /// </summary>
    [CreateAssetMenu(fileName = "Notification Type", menuName = "Kingdom/Notification/Notification Type")]
    public class NotificationType : SerializedScriptableObject
    {
        #region Variables Declaration

        /// <summary>
        /// The identifier.
        /// </summary>
        [SerializeField] private string id;

        #endregion

        #region Variables Properties

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        public string Id => this.id;
        #endregion
    }
}
