/*
 * Editor-created asset holding six external link strings, set in the inspector and exposed through
 * read-only properties; nothing here validates or formats them.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Application.Option
{
    [CreateAssetMenu(fileName = "Option Beta Test Settings", menuName = "Kingdom/Option/Option Beta Test Settings")]
    public class UrlLinkSettings : SerializedScriptableObject
    {
        #region Variables
        // Start variables serialized
        [SerializeField] string bugReportUrl = string.Empty;
        [SerializeField] string discordUrl = string.Empty;
        [SerializeField] string playerFeedbacksUrl = string.Empty;
        [SerializeField] string steamPageUrl = string.Empty;
        [SerializeField] string twitterUrl = string.Empty;
        [SerializeField] string instagramUrl = string.Empty;
        // End variables serialized
        #endregion

        #region Properties
        public string BugReportUrl => bugReportUrl;
        /// <summary>
        /// Each property hands back its serialized field unchanged, so any edit to a link happens
        /// on the asset itself.
        /// </summary>
        public string DiscordUrl => discordUrl;
        public string InstagramUrl => instagramUrl;
        public string PlayerFeedbacksUrl => playerFeedbacksUrl;
        public string SteamPageUrl => steamPageUrl;
        public string TwitterUrl => twitterUrl;
        #endregion
    }
}
