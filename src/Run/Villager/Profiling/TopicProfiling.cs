/*
 * Checks whether a villager has, or lacks, a referenced topic, optionally also requiring that the
 * topic is liked or disliked. Failures are logged with a readable explanation, and the short
 * description is a localized format filled with the topic's name.
 */
using System;
using Kingdom.Run.Town;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.Events;

namespace Kingdom.Run.Villager.Profiling {
    [Serializable]
    public class TopicProfiling : Profiling {
        public override string ShortDescription
            => Localizer.Format(this.LocaKeyPrefix + "_" + this.refDontHaveTopic, Localizer.Get(this.refTopic.NameLocaKey));

        /// <summary>
        /// Used only to explain failures in logs; it reads raw ids, not localized names.
        /// </summary>
        private string ExplicativeString {
            get {
                if (this.refTopic == null) {
                    return string.Empty;
                }

                return "Need to " + (this.refDontHaveTopic ? "not have" : "have")
                                  + " the topic <b>" + this.refTopic.Id + "</b>"
                                  + (this.refSpecifyIsLiked ? " in " + (this.refIsLiked ? "likes" : "dislikes") : string.Empty)
                                  + ".";
            }
        }

        [SerializeField]
        private Topic.Topic refTopic;
        
        [SerializeField]
        private bool refDontHaveTopic;

        [SerializeField]
        private bool refSpecifyIsLiked;
        
        [SerializeField]
        private bool refIsLiked;
        
        public override bool HasCharacteristic(Villager villager) {
            bool hasTopicCondition;

            if (this.refSpecifyIsLiked == false) {
                // Without the liked rule, only the presence of the topic id matters, inverted when
                // refDontHaveTopic is set.
                hasTopicCondition = this.refDontHaveTopic ? villager.TopicsOwner.HasTopic(this.refTopic.Id) == false : villager.TopicsOwner.HasTopic(this.refTopic.Id);
            }
            else {
                if (this.refDontHaveTopic) {
                    // Passes when the topic is absent or its liked flag differs; short-circuiting
                    // means the dictionary is indexed only after HasTopic is true. With refIsLiked
                    // true, a disliked topic passes.
                    hasTopicCondition = villager.TopicsOwner.HasTopic(this.refTopic.Id) == false || villager.TopicsOwner.Topics[this.refTopic.Id].IsLiked != this.refIsLiked;
                }
                else {
                    // Requires the topic to be present and its liked flag to equal refIsLiked.
                    hasTopicCondition = villager.TopicsOwner.HasTopic(this.refTopic.Id) && villager.TopicsOwner.Topics[this.refTopic.Id].IsLiked == this.refIsLiked;
                }
            }
            
            if (hasTopicCondition == false && Profiling.IsLogEnabled) {
                TPLib.TPSingleton<TownManager>.Instance.VillagerOwner.Log($"{villager.Id} failed the {nameof(TopicProfiling)}. {this.ExplicativeString}");
            }
            return hasTopicCondition;
        }
        
        public override string GetLocalizedTextForEventTooltip(Villager villager) {
            return "<b>"
                   + Localizer.Get("EventTooltip_Topics")
                   + "</b>";
        }
    }
}
