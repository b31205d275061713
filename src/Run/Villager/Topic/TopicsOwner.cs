/*
 * Holds a villager's topics keyed by topic id, each marked liked or disliked. When Init gets no
 * saved data, it draws a set number of liked and disliked topics from the available items by
 * weight, alternating between the two kinds. Deserialize rebuilds topics from saved data.
 * AddTopic, RemoveTopic and ReplaceTopic edit the dictionary and raise OnTopicsChanged, which the
 * topic displays listen to. GetOtherVillagerTopicOpinion compares a held topic with another
 * villager's view, and two dev console commands replace or list a villager's topics.
 */
using System.Collections.Generic;
using System.Linq;
using TPLib;
using TPLib.Debugging.Console;
using TPLib.Log;
using UnityEngine;
using Framework;
using Framework.Save;
using Kingdom.Application.Generic;
using static Kingdom.Application.Generic.SettingsLinker;

namespace Kingdom.Run.Villager.Topic
{
    [CreateAssetMenu(fileName = "Topics Owner", menuName = "Kingdom/Villager/Topic/Topics Owner", order = 0)]
    public class TopicsOwner : Owner, ISerializable
    {
        /// <summary>
        /// One weighted candidate. Init builds two per available item, one liked and one disliked,
        /// in separate dictionaries. With no Equals override, it works as a dictionary key by
        /// reference.
        /// </summary>
        public class TopicWeight
        {
            public string TopicId { get; set; }
            public bool IsLiked { get; set; }
            public int Weight { get; set; }
        }

        /// <summary>
        /// Gives the dev console the ids of all non-null topic items in the global settings, for
        /// the commands' topic id arguments.
        /// </summary>
        public class StringToTopicIdConverter : StringToStringCollectionEntryConverter
        {
            protected override List<string> Entries
            {
                get
                {
                    return new List<string>(
                        System.Array.FindAll(
                            TPSingleton<SettingsLinker>.Instance.TopicGlobalSettings.AllTopicItems.Items,
                            (topic) => topic != null)
                        .Select((topic) => topic.Id));
                }
            }
        }
        public class TopicsOwnerSerialized : ISerializedData
        {
            public Topic.TopicSerialized[] TopicsSerialized { get; set; }
        }

        [SerializeField] private int likedTopicsNb = 3;
        [SerializeField] private int dislikedTopicsNb = 3;
        [SerializeField] private ScriptableObjectsTopicItems refAvailableTopicItems;

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event System.Action OnTopicsChanged = () => { };

        /// <summary>Key: topic Id</summary>
        public Dictionary<string, Topic> Topics { get; private set; } = new Dictionary<string, Topic>();
        public Villager Villager { get; set; }

        /// <summary>
        /// Sets the topic's back-reference to this owner before storing it. On a duplicate id
        /// nothing changes and only a log is written, which reads the existing entry's liked flag.
        /// Villager must be set, since its Id is logged in both branches.
        /// </summary>
        public void AddTopic(Topic newTopic)
        {
            if (CanAddTopic(newTopic) == true)
            {
                newTopic.TopicsOwner = this;
                Topics.Add(newTopic.Id, newTopic);
                Log($"Succeeded to add the topic {newTopic.Id} to {Villager.Id}.");
                OnTopicsChanged();
            }
            else
            {
                Log($"Failed to add the topic {newTopic.Id} because {Villager.Id} already has it, is liked: {Topics[newTopic.Id].IsLiked}.");
            }
        }

        public bool CanAddTopic(Topic newTopic)
        {
            if (HasTopic(newTopic.Id) == true)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the stored topic with the template's CreateInstance followed by Copy, instead of
        /// adding the template item itself.
        /// </summary>
        public Topic CreateNewTopicCopy(Topic topicToCopy)
        {
            Topic topic = topicToCopy.CreateInstance();
            topic.Copy(topicToCopy);

            return topic;
        }

        /// <summary>
        /// Copies only configuration, meaning the available items and the liked and disliked
        /// counts; Topics is not copied. ownerToCopy must be a TopicsOwner, otherwise the cast
        /// yields null.
        /// </summary>
        public override void Copy(Owner ownerToCopy)
        {
            base.Copy(ownerToCopy);

            TopicsOwner topicsOwner = ownerToCopy as TopicsOwner;

            refAvailableTopicItems = topicsOwner.refAvailableTopicItems;
            likedTopicsNb = topicsOwner.likedTopicsNb;
            dislikedTopicsNb = topicsOwner.dislikedTopicsNb;
        }

        public bool HasTopic(string topicId)
        {
            return Topics.ContainsKey(topicId);
        }

        /// <summary>
        /// Runs the draw only when there is no saved data. Villager and refAvailableTopicItems must
        /// be set beforehand, because weights are computed per villager.
        /// </summary>
        public override void Init(ISerializedData serializedData = null)
        {
            base.Init(serializedData);

            if (serializedData == null)
            {
                int likedTopicCount = 0;
                int dislikedTopicCount = 0;
                int totalTopicCount = likedTopicsNb + dislikedTopicsNb;
                bool lookingForLikedTopic = true;
                // Every available item gets both a liked and a disliked entry, each weighted for
                // this villager through the topic's GetWeight.
                Dictionary<TopicWeight, int> dicoLikedTopicsWeight = new Dictionary<TopicWeight, int>();
                Dictionary<TopicWeight, int> dicoDislikedTopicsWeight = new Dictionary<TopicWeight, int>();

                TopicWeight topicWeight = null;

                Topic preSelectedTopic = null;
                for (int i = 0; i < refAvailableTopicItems.Items.Length; i++)
                {
                    preSelectedTopic = refAvailableTopicItems.Items[i];
                    topicWeight = new TopicWeight()
                    {
                        TopicId = preSelectedTopic.Id,
                        IsLiked = true,
                        Weight = preSelectedTopic.GetWeight(true, Villager)
                    };
                    dicoLikedTopicsWeight.Add(topicWeight, topicWeight.Weight);

                    topicWeight = new TopicWeight()
                    {
                        TopicId = preSelectedTopic.Id,
                        IsLiked = false,
                        Weight = preSelectedTopic.GetWeight(false, Villager)
                    };
                    dicoDislikedTopicsWeight.Add(topicWeight, topicWeight.Weight);
                }

                // Trace with 1 liked and 3 disliked: draw 0 is liked and flips to disliked; draw 1
                // is disliked and flips back; draws 2 and 3 find the liked count full and stay on
                // disliked. Counts rise even when a draw fails, so failed draws are not retried.
                for (int i = 0; i < totalTopicCount; i++)
                {
                    if (lookingForLikedTopic == true && likedTopicCount >= likedTopicsNb)
                    {
                        // All liked topics reached, looking for disliked topics.
                        lookingForLikedTopic = false;
                    }
                    if (lookingForLikedTopic == false && dislikedTopicCount >= dislikedTopicsNb)
                    {
                        // All disliked topics reached, looking for liked topics.
                        lookingForLikedTopic = true;
                    }

                    if (lookingForLikedTopic == true)
                    {
                        if (TryAddRandomTopic(dicoLikedTopicsWeight) == false)
                        {
                            LogWarning("Couldn't pick a random liked topic !");
                        }
                        likedTopicCount++;
                    }
                    else
                    {
                        if (TryAddRandomTopic(dicoDislikedTopicsWeight) == false)
                        {
                            LogWarning("Couldn't pick a random disliked topic !");
                        }
                        dislikedTopicCount++;
                    }
                    // Flips after each draw so the two kinds alternate while both still have room;
                    // the checks above override the flip once one kind is full.
                    lookingForLikedTopic = !lookingForLikedTopic;
                }
            }
        }

        /// <summary>
        /// Removing an absent id changes nothing, but the event is still raised when requested.
        /// </summary>
        public virtual void RemoveTopic(string topicId, bool triggerOnChangeEvent = true)
        {
            Topics.Remove(topicId);
            if (triggerOnChangeEvent == true)
            {
                OnTopicsChanged();
            }
        }

        /// <summary>
        /// Swaps one topic for another while keeping the old one's liked or disliked side. The new
        /// topic comes from all topic items in the global settings rather than
        /// refAvailableTopicItems. If it is missing, the method logs and stops; if the owner
        /// already holds it, the method stops and logs only when console logging is on.
        /// </summary>
        public virtual void ReplaceTopic(string oldTopicId, string newTopicId, bool logDebugConsole = false)
        {
            string logMessage;
            Topic topicToAdd = TPSingleton<SettingsLinker>.Instance.TopicGlobalSettings.AllTopicItems.GetItem(newTopicId);
            if (topicToAdd == null)
            {
                logMessage = $"Couldn't replace the topic {oldTopicId} on {Villager.Id} because {newTopicId} wasn't found !";
                if (logDebugConsole == true)
                {
                    TPSingleton<TPLib.Debugging.DebugManager>.Instance.LogDevConsoleError(logMessage);
                }
                else
                {
                    LogWarning(logMessage);
                }
                return;
            }

            if (CanAddTopic(topicToAdd) == false)
            {
                if (logDebugConsole == true)
                {
                    TPSingleton<TPLib.Debugging.DebugManager>.Instance.LogDevConsoleError(
                        $"Couldn't replace the topic {oldTopicId} with {newTopicId} because {newTopicId} " +
                        $"couldn't be added !");
                }
                return;
            }

            // oldTopicId must be held here, since its liked flag is read through the indexer.
            bool isLiked = Topics[oldTopicId].IsLiked;
            Topic newTopic = CreateNewTopicCopy(topicToAdd);
            newTopic.Init(isLiked);

            // Removed without an event so listeners get a single OnTopicsChanged, raised by
            // AddTopic.
            RemoveTopic(oldTopicId, false);
            AddTopic(newTopic);
        }

        /// <summary>
        /// Returns None when this owner lacks the topic or there is no other villager. When both
        /// hold it, it returns Same or Different by comparing their liked flags; for example, liked
        /// here and disliked there gives Different. Otherwise it returns
        /// NotMutualButMatchesConditions or NoOpinion, depending on the topic's LikeOrProfiling
        /// check against the other villager.
        /// </summary>
        public Topic.TopicOpinion GetOtherVillagerTopicOpinion(Villager otherVillager, Topic topic)
        {
            if (HasTopic(topic.Id) == false || otherVillager == null)
            {
                return Topic.TopicOpinion.None;
            }
            else
            {
                // otherVillager has the topic:
                if (otherVillager.TopicsOwner.HasTopic(topic.Id) == true)
                {
                    if (Topics[topic.Id].IsLiked == otherVillager.TopicsOwner.Topics[topic.Id].IsLiked)
                    {
                        return Topic.TopicOpinion.Same;
                    }
                    else
                    {
                        return Topic.TopicOpinion.Different;
                    }
                }
                // otherVillager matches or not the condition(s) for this topic:
                else
                {
                    // Checks the topic passed in, not the copy stored in either owner.
                    if (topic.LikeOrProfiling.HasCharacteristic(otherVillager) == true)
                    {
                        return Topic.TopicOpinion.NotMutualButMatchesConditions;
                    }
                    else
                    {
                        return Topic.TopicOpinion.NoOpinion;
                    }
                }
            }
        }

        /// <summary>
        /// Draws one entry by weight and removes it so it cannot come up again. If the owner
        /// already holds that id, for example drawn earlier as liked and now as disliked, it
        /// recurses on the smaller dictionary. Each call removes one entry, so at worst the
        /// dictionary empties and false is returned.
        /// </summary>
        protected bool TryAddRandomTopic(Dictionary<TopicWeight, int> dicoTopicWeights)
        {
            if (dicoTopicWeights.Count == 0)
            {
                return false;
            }

            Topic newTopic = null;
            TopicWeight weightedTopic = dicoTopicWeights.PickElementWithWeight();
            if (weightedTopic == null)
            {
                return false;
            }
            newTopic = refAvailableTopicItems.GetItem(weightedTopic.TopicId);
            dicoTopicWeights.Remove(weightedTopic);

            if (CanAddTopic(newTopic) == false)
            {
                // The topic which couldn't be drawn will be removed of the possible choice.
                return TryAddRandomTopic(dicoTopicWeights);
            }
            else
            {
                Topic topic = CreateNewTopicCopy(newTopic);
                // The drawn entry's IsLiked decides which side the new copy takes.
                topic.Init(weightedTopic.IsLiked);
                AddTopic(topic);

                return true;
            }
        }

        /// <summary>
        /// Targets the villager shown in the villager popup when no id is given, otherwise the
        /// villager with that id. Errors go to the dev console, and only a topic the villager
        /// already holds can be replaced.
        /// </summary>
        [DevConsoleCommand("TopicReplace")]
        public static void DBG_TopicReplace(
            [StringConverter(typeof(StringToTopicIdConverter))] string oldTopicId,
            [StringConverter(typeof(StringToTopicIdConverter))] string newTopicId,
            [StringConverter(typeof(Run.Villager.Identity.Identity.StringToVillagerIdConverter))] string villagerId = null)
        {
            Villager targettedVillager = villagerId == null ?
                TPLib.TPSingleton<Application.Generic.UILinker>.Instance.VillagerPopup.Villager :
                Run.Villager.Identity.Identity.GetVillagerById(villagerId);
            if (targettedVillager == null)
            {
                TPLib.TPSingleton<TPLib.Debugging.DebugManager>.Instance.LogDevConsoleError($"The villager {villagerId} does not exist.");

                return;
            }

            if (targettedVillager.TopicsOwner.HasTopic(oldTopicId) == true)
            {
                targettedVillager.TopicsOwner.ReplaceTopic(oldTopicId, newTopicId, true);
            }
            else
            {
                TPLib.TPSingleton<TPLib.Debugging.DebugManager>.Instance.LogDevConsoleError(
                    $"Can't replace the trait {oldTopicId} with {newTopicId} to {targettedVillager.Id}, " +
                    $"the villager must have the topic !");
            }
        }

        /// <summary>
        /// Prints liked topics, a blank line, then disliked topics, one per line in the form "_ id
        /// -&gt; liked".
        /// </summary>
        [DevConsoleCommand("TopicGet")]
        public static void DBG_TopicGet(
            [StringConverter(typeof(Run.Villager.Identity.Identity.StringToVillagerIdConverter))] string villagerId = null)
        {
            Villager targettedVillager = villagerId == null ?
                TPLib.TPSingleton<Application.Generic.UILinker>.Instance.VillagerPopup.Villager :
                Run.Villager.Identity.Identity.GetVillagerById(villagerId);
            if (targettedVillager == null)
            {
                TPLib.TPSingleton<TPLib.Debugging.DebugManager>.Instance.LogDevConsoleError($"The villager {villagerId} does not exist.");

                return;
            }

            string opinion = string.Empty;
            string liked = string.Empty;
            string disliked = string.Empty;
            foreach (Run.Villager.Topic.Topic topic in targettedVillager.TopicsOwner.Topics.Values)
            {
                opinion = topic.IsLiked ? "liked" : "disliked";

                if (topic.IsLiked == true)
                {
                    // The newline goes before every entry except the first, so neither list ends
                    // with a trailing newline.
                    liked += $"{(liked.Length > 0 ? "\n" : string.Empty)}_ {topic.Id} -> {opinion}";
                }
                else
                {
                    disliked += $"{(disliked.Length > 0 ? "\n" : string.Empty)}_ {topic.Id} -> {opinion}";
                }
            }
            TPLib.TPSingleton<TPLib.Debugging.DebugManager>.Instance.LogDevConsole($"{liked}\n\n{disliked}");
        }

        /// <summary>
        /// Empties the topics without raising OnTopicsChanged, creating the dictionary first if it
        /// is null.
        /// </summary>
        public void Reset()
        {
            // Reset topics:
            if (Topics == null)
            {
                Topics = new Dictionary<string, Topic>();
            }
            else
            {
                Topics.Clear();
            }
        }

        /// <summary>
        /// Adds each saved topic through AddTopic, so every one gets this owner as back-reference
        /// and raises OnTopicsChanged, while an id already held is skipped with a log. Existing
        /// topics are not cleared first. serializedData must be a TopicsOwnerSerialized.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            TopicsOwnerSerialized newData = serializedData as TopicsOwnerSerialized;

            Topic topic = null;
            Topic.TopicSerialized topicSerialized = null;
            if (newData.TopicsSerialized != null)
            {
                if (newData.TopicsSerialized.Length > 0)
                {
                    for (int i = 0; i < newData.TopicsSerialized.Length; i++)
                    {
                        topicSerialized = newData.TopicsSerialized[i];
                        topic = topicSerialized.CreateInstance() as Topic;
                        topic.Deserialize(topicSerialized);
                        // A topic whose id is null or empty after deserializing is skipped instead
                        // of being added.
                        if (string.IsNullOrEmpty(topic.Id)) continue;
                        AddTopic(topic);
                    }
                }
            }
        }

        /// <summary>
        /// Saves each topic's own serialized form in dictionary enumeration order; the liked and
        /// disliked counts and the available items are not included.
        /// </summary>
        public ISerializedData Serialize()
        {
            List<Topic.TopicSerialized> allTopicsSerialized = new List<Topic.TopicSerialized>();
            foreach (Topic topic in Topics.Values)
            {
                allTopicsSerialized.Add(topic.Serialize() as Topic.TopicSerialized);
            }

            return new TopicsOwnerSerialized()
            {
                TopicsSerialized = allTopicsSerialized.ToArray()
            };
        }
    }
}
