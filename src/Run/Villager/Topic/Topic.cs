using Kingdom.Application.Generic;
using Kingdom.Run.Villager.Profiling;
using Sirenix.OdinInspector;
using UnityEngine;
using Framework.Save;
using Kingdom.Application.Generic.ScriptableData;
using UnityEngine.Serialization;
using TPLib;
using TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Run.Villager.Topic
{
    /// <summary>
    /// A Topic is a choice a villager can make.<br></br>
    /// We consider that every villager can have an opinion about every Topic.<br></br>
    /// Topics are saved once initialized, in a Topic_Runtime ScriptableObject copy.
    /// </summary>
    [CreateAssetMenu(fileName = "Topic 01", menuName = "Kingdom/Villager/Topic/New Topic")]
    public class Topic: SerializedScriptableObject, ISerializable, IIdentifiableScriptableObject
    {
        #region Special types

        /// <summary>
        /// Describes the available opinion any topic mutual can have
        /// </summary>
        public enum TopicOpinion
        {
            /// <summary>
            /// These values signal error and uninitialized states.
            /// </summary>
            None = -1,                      // Error
            Same = 0,                       // Topics are liked / disliked
            Different = 1,                  // Topics are different
            NotMutualButMatchesConditions = 2,    // Topic is not mutual but meet some requirements
            NoOpinion = 3                         // Topic hasn't been initialized by one of the topicsOwner
        }
        
        /// <summary>
        /// The saved form keeps only the Id and the liked flag; the rest is restored from the
        /// settings catalogue.
        /// </summary>
        public class TopicSerialized : ISerializedData
        {
            public virtual Topic CreateInstance()
            {
                return ScriptableObject.CreateInstance<Topic>();
            }

            #region Fields and Properties
            
            /// <summary>
            /// A topic is identified by an ID before being initialized
            /// It's set in the editor.
            /// </summary>
            public string Id
            {
                get;
                set;
            }
            
            /// <summary>
            /// Determines wether it's liked or not
            /// </summary>
            public bool IsLiked
            {
                get;
                set;
            }
            #endregion
        }
        
        #endregion

        #region Fields

        /// <summary>
        /// Defines the basic Id of that Topic.
        /// </summary>
        [SerializeField]
        private string id;
        
        /// <summary>
        /// A sprite that can be used to illustrate the content of the topic
        /// </summary>
        [SerializeField]
        private Sprite iconSprite;
        
        /// <summary>
        /// A list of profiling that characterizes the user.
        /// </summary>
        [FormerlySerializedAs("likeProfiling")]
        [SerializeField]
        private GroupOrProfiling likeOrProfiling;
        
        /// <summary>
        /// Defines what should be displayed and what won't if the Topic is liked.
        /// </summary>
        [SerializeField]
        private TopicInterest likedInterest;
        
        /// <summary>
        /// Defines what should be liked and what won't if the Topic is disliked.
        /// </summary>
        [SerializeField]
        private TopicInterest dislikedInterest;
        
        #endregion
        #region Properties
        
        /// <summary>
        /// Accessor to id
        /// </summary>
        public string Id => id;
        /// <summary>
        /// Same value as Id, exposed for IIdentifiableScriptableObject.
        /// </summary>
        public string IdentifierId => id;

        /// <summary>
        /// Accessor to hide id 
        /// </summary>
        public bool IdentifierIdVisible => false;

        /// <summary>
        /// Accessor to isLiked
        /// </summary>
        public bool IsLiked
        {
            get;
            protected set;
        }
        
        /// <summary>
        /// Accesseur to iconSprite
        /// </summary>
        public Sprite IconSprite => iconSprite;

        /// <summary>
        /// Accessor to likeProfiling
        /// </summary>
        public GroupOrProfiling LikeOrProfiling => likeOrProfiling;
        
        /// <summary>
        /// Locale accessor
        /// </summary>
        public string NameLocaKey => "Topic_Name_" +  Id;
        
        /// <summary>
        /// Accesor to likedInterest
        /// </summary>
        public TopicInterest LikedInterest => likedInterest;
        
        /// <summary>
        /// Accesor to dislikedInterest
        /// </summary>
        public TopicInterest DislikedInterest => dislikedInterest;

        /// <summary>
        /// Accessor to topicsOwner
        /// </summary>
        public TopicsOwner TopicsOwner
        {
            get;
            set;
        }
        #endregion
        #region Methods 
        
        /// <summary>
        /// Copier of Topic
        /// </summary>
        public virtual void Copy(Topic topicToCopy)
        {
            // The interests are copied by reference, so this copy and the source share the
            // TopicInterest objects, and InitTopicInterests on one rebinds the other. IsLiked and
            // the icon are not copied.
            id = topicToCopy.id;
            likeOrProfiling = topicToCopy.likeOrProfiling;
            likedInterest = topicToCopy.likedInterest;
            dislikedInterest = topicToCopy.dislikedInterest;
        }
        
        /// <summary>
        /// Creates a Topic instance
        /// </summary>
        /// <returns></returns>
        public virtual Topic CreateInstance()
        {
            return CreateInstance<Topic>();
        }

        /// <summary>
        /// Initializes the topic with a given initial state
        /// </summary>
        /// <param name="newIsLiked"></param>
        public virtual void Init(bool newIsLiked)
        {
            IsLiked = newIsLiked;
        }

        /// <summary>
        /// Initializes the topics interests
        /// Should be called after the Topic has been copied
        /// </summary>
        public void InitTopicInterests()
        {
            // Each interest is linked back to this topic with its liked flag, which selects its
            // loca keys.
            likedInterest.Init(this, true);
            dislikedInterest.Init(this, false);
        }
        
        /// <summary>
        /// Handles the gathering of information that will give the score of a certain Topic
        /// </summary>
        /// <param name="liked"></param>
        /// <param name="villager"></param>
        /// <returns></returns>
        public int GetWeight(bool liked, Villager villager)
        {
            var settings = TPSingleton<SettingsLinker>.Instance.TopicGlobalSettings;
            // The weight depends on how many of the villager's characteristics match the
            // profiling, looked up in the liked or disliked settings.
            var matchedCharacteristicNb = likeOrProfiling.GetMatchedCharacteristicNb(villager); 
                
            if (liked)
            {
                // With an override, the interest's own base weight replaces the global base, but
                // matches are still counted.
                if (!likedInterest.OverrideWeightSettings)            
                    return settings.LikedTopicWeightSettings.GetWeight(matchedCharacteristicNb); 
                return settings.LikedTopicWeightSettings.GetWeight(matchedCharacteristicNb, likedInterest.OverridenBaseWeight);
            }
            if (!dislikedInterest.OverrideWeightSettings)            
                return settings.DislikedTopicWeightSettings.GetWeight(matchedCharacteristicNb);
            return settings.DislikedTopicWeightSettings.GetWeight(matchedCharacteristicNb,dislikedInterest.OverridenBaseWeight);
        }
        
        /// <summary>
        /// Handles deserialization
        /// </summary>
        /// <param name="serializedData"></param>
        public virtual void Deserialize(ISerializedData serializedData)
        {
            var data = serializedData as TopicSerialized;
            if (data == null)
                return;
            // Rebuilds from the catalogue entry with the saved Id and then restores IsLiked; an
            // unknown Id or data of another type leaves nothing to copy.
            var topicItem = TPSingleton<SettingsLinker>.Instance.TopicGlobalSettings.AllTopicItems.GetItem(data.Id);
            if (topicItem == null)
                return;
            Copy(topicItem);
            IsLiked = data.IsLiked;
        }

        /// <summary>
        /// Handles serialization
        /// </summary>
        /// <returns></returns>
        public ISerializedData Serialize()
        {
            return new TopicSerialized()
            {
                Id = id,
                IsLiked = IsLiked
            };
        }
        #endregion
    }
}
