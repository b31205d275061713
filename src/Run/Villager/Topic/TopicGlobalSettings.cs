using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Villager.Topic
{
    /// <summary>
    /// Global catalogue and weight tables for topics.
    /// </summary>
    [CreateAssetMenu(fileName = "Topic Settings", menuName = "Kingdom/Villager/Topic/Topic Settings")]
    public class TopicGlobalSettings : SerializedScriptableObject
    {
        [SerializeField]
        private ScriptableObjectsTopicItems allTopicItems;

        [Header("Settings")]
        [SerializeField]
        private TopicWeightSettings likedTopicWeightSettings;

        [SerializeField]
        private TopicWeightSettings dislikedTopicWeightSettings;
        
        /// <summary>
        /// Contains all topics the game depends on.
        /// </summary>
        public ScriptableObjectsTopicItems AllTopicItems => allTopicItems;
        
        /// <summary>
        /// All weights for a liked topic
        /// </summary>
        public TopicWeightSettings LikedTopicWeightSettings => likedTopicWeightSettings;
        
        /// <summary>
        /// All weights for disliked topic
        /// </summary>
        public TopicWeightSettings DislikedTopicWeightSettings => dislikedTopicWeightSettings;

        /// <summary>
        /// Handle settings init
        /// </summary>
        public void Init()
        {
            // Items are initialized before the weight settings, and Init must run before GetWeight
            // or Deserialize use them.
            allTopicItems.Init();
            likedTopicWeightSettings.Init();
            dislikedTopicWeightSettings.Init();
        }
    }
}
