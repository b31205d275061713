namespace Kingdom.Run.Villager.Affinity
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;

    /// <summary>
    /// Panel which displays a list of topics for the purpose of being displayed as affinities or avoidances. Each topic corresponds to an <seealso cref="AffinityDisplay"/> instance.
    /// </summary>
    public class AffinitiesPanel : MonoBehaviour
    {
        #region Serialized fields

        /// <summary>
        /// Display the villager likes or unlikes.
        /// </summary>
        [SerializeField, Tooltip("Display the villager likes or unlikes.")] private bool like = false;

        /// <summary>
        /// List of available displays.
        /// </summary>
        [SerializeField] private AffinityDisplay[] affinityDisplays;

        /// <summary>
        /// Background image of panel.
        /// </summary>
        [SerializeField] private Image affinityPanelBG;

        /// <summary>
        /// Background when no/reset list of topics
        /// </summary>
        [SerializeField] private Sprite emptyVillagerBG;

        #endregion Serialized fields

        /// <summary>
        /// Default background of the Panel.
        /// </summary>
        private Sprite defaultBGSprite;

        /// <summary>
        /// Get or set the other villager of reference in this panel.
        /// </summary>
        public Villager OtherVillager { get; set; }

        /// <summary>
        /// Linked topics owner of this panel.
        /// </summary>
        public Topic.TopicsOwner LinkedTopicsOwner { get; private set; }

        /// <summary>
        /// Change the linked topic owner of this panel.
        /// </summary>
        /// <param name="newAffinities">New topics owner to link.</param>
        public void ChangeAffinities(Topic.TopicsOwner newAffinities)
        {
            // The same topics owner has been selected.
            if (newAffinities == LinkedTopicsOwner) { return; }

            // Refresh is not called here, so the caller must call Refresh after changing the owner
            // for the displays to update.
            LinkedTopicsOwner = newAffinities;
        }

        /// <summary>
        /// Refresh the affinities of displays of this panel.
        /// </summary>
        public void Refresh()
        {
            // Set default / empty background
            affinityPanelBG.sprite = LinkedTopicsOwner != null ? defaultBGSprite : emptyVillagerBG;

            // No affinity display component assigned.
            if (affinityDisplays == null) { return; }

            // The affinities list to display.
            List<Topic.Topic> orderTopics = new List<Topic.Topic>();

            // With no owner or no topics the list stays empty, and the loop below hides every
            // display.
            if (LinkedTopicsOwner != null && LinkedTopicsOwner.Topics.Count > 0)
            {
                // Topics are shown in the dictionary's enumeration order, and anything past the
                // number of displays is dropped.
                foreach (Topic.Topic topicEntry in LinkedTopicsOwner.Topics.Values)
                {
                    // Unless its an affinity but we want an avoidance already +
                    // Or its an avoidance but we want an affinity already
                    // Then we can display it
                    if (topicEntry.IsLiked != like) { continue; }

                    // Only topics whose IsLiked equals this panel's like flag are kept, so a like
                    // panel and a dislike panel over the same owner never share a topic.
                    orderTopics.Add(topicEntry);
                }
            }

            // Refresh each display
            for (int i = 0; i < affinityDisplays.Length; i++)
            {
                // Displays past the number of matching topics are hidden rather than cleared, so a
                // hidden display may still hold an old topic.
                affinityDisplays[i].gameObject.SetActive(i < orderTopics.Count);

                // Only refresh as many display as available
                if (i >= orderTopics.Count) { continue; }

                // OtherVillager is set before Refresh because the display picks its background
                // from the other villager's opinion.
                affinityDisplays[i].ChangeTopic(orderTopics?[i]);
                affinityDisplays[i].OtherVillager = OtherVillager;
                affinityDisplays[i].Refresh();
            }
        }

        /// <summary>
        /// Called on the instantiation of this object.
        /// </summary>
        private void Start()
        {
            // This captures the sprite set in the scene as the default, so Refresh must not run
            // before Start or the default is still null.
            defaultBGSprite = affinityPanelBG.sprite;

            // Config each displays, they can be like or dislike topics.
            if (affinityDisplays == null) { return; }
            for (int i = 0; i < affinityDisplays.Length; i++)
            {
                // Every display is given the panel's like flag once here, and Refresh never sets
                // it again.
                affinityDisplays[i].Like = like;
            }
        }
    }

}
