using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Villager.Topic
{
    /// <summary>
    /// Class that represents the actions performed during a dating conversation 
    /// regarding the Topic Interest with said topic
    /// Several types of action should be expected both for the PlayerVillagerToTarget and the PlayerTargetToVillager situation.
    /// A Conversation delegator class may (has to) exist in order to design the impact of this class on said conversation.
    /// TopicInterest handles the linked topic, wether the interest is liked or not, and a flag determining if the weight has to be overriden
    /// </summary>
    [Serializable]
    public class TopicInterest
    {
        #region Fields and Properties

        /// <summary>
        /// Set to true if the weight has been overriden
        /// </summary>
        [SerializeField]
        private bool overrideWeightSettings;

        /// <summary>
        /// Determines the new weight that will replace the global one for that TopicInterest
        /// </summary>
        [SerializeField]
        private int overridenBaseWeight;

        /// <summary>
        /// Accessor to overrideWeight
        /// </summary>
        public bool OverrideWeightSettings => overrideWeightSettings;
        
        /// <summary>
        /// Accessor to overriden weight
        /// </summary>
        public int OverridenBaseWeight => overridenBaseWeight;
        
        /// <summary>
        /// Flag determining wether the interest is liked or not
        /// </summary>
        public bool IsLikedInterest
        {
            get;
            protected set;
        }
        
        /// <summary>
        /// The linked topic
        /// </summary>
        public Topic LinkedTopic
        {
            get;
            protected set;
        }

        /// <summary>
        /// LocaKey for the DatingAnswer.
        /// Will vary depending on wether it's liked or disliked.
        /// </summary>
        public string DatingSceneAnswerLocaKey => ((IsLikedInterest) ? "Topic_Liked_Answer_" : "Topic_Disliked_Answer_") + LinkedTopic.Id;

        /// <summary>
        /// LocaKey for the DatingAnswer.
        /// Will vary depending on wether it's liked or disliked.
        /// </summary>
        public string DatingSceneRightAnswerLocaKey =>  IsLikedInterest ? $"Topic_Liked_RightAnswer_{LinkedTopic.Id}" : $"Topic_Disliked_RightAnswer_{LinkedTopic.Id}" ;
        
        /// <summary>
        /// LocaKey for the DatingAnswer.
        /// Will vary depending on wether it's liked or disliked.
        /// </summary>
        public string DatingSceneWrongAnswerLocaKey => IsLikedInterest ? $"Topic_Liked_WrongAnswer_{LinkedTopic.Id}" : $"Topic_Disliked_WrongAnswer_{LinkedTopic.Id}" ;
        #endregion

        #region Methods
        
        /// <summary>
        /// Handles init with a given topic and liked / dislike state.
        /// </summary>
        /// <param name="topic"></param>
        /// <param name="isLiked"></param>
        public void Init(Topic topic, bool isLiked)
        {
            // Sets which loca key prefix (Liked or Disliked) this interest uses.
            IsLikedInterest = isLiked;
            LinkedTopic = topic;
        }
        
        #endregion
    }
}
