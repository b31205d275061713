/*
 * One selectable answer in a dating scene: the topic, whether the answer claims to like it, and
 * whether that is the good answer.
 */
using Kingdom.Run.Villager.Topic;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingScene
{
    public class DatingSceneTopicAnswer
    {
        /// <summary>
        /// The label comes from whichever interest of the topic matches the answer's liking.
        /// </summary>
        public string NameLocaKey => IsAnswerLikingTopic ? Topic.LikedInterest.DatingSceneAnswerLocaKey : Topic.DislikedInterest.DatingSceneAnswerLocaKey;

        public Topic Topic { get; protected set; }
        public bool IsAnswerLikingTopic { get; protected set; }
        public bool IsGoodAnswer { get; protected set; }

        public DatingSceneTopicAnswer(Topic relatedTopic, bool isLikingTopic, bool isGoodAnswer)
        {
            Topic = relatedTopic;
            IsAnswerLikingTopic = isLikingTopic;
            IsGoodAnswer = isGoodAnswer;
        }
    }
}
