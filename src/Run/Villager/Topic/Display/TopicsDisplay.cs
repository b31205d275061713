/*
 * Shows a villager's topics, optionally compared with a second villager's. TopicsPanel keeps a
 * villager's TopicsOwner and an optional other owner, and listens to both for topic changes. On
 * Refresh it selects the topics whose liked flag matches its setting and shows one TopicDisplay
 * per topic, hiding the rest. Each TopicDisplay stores the topic and other owner given through
 * ChangeTopic and redraws from them on Refresh. The group display forwards both calls to its
 * children, while the others draw an icon, a localized name, or an opinion background and icon.
 * ChangeTopic has to come before Refresh because the subclasses read LinkedTopic.
 */
using Kingdom.Application.Localisation;
using UnityEngine;
using TPLib;
using Kingdom.Application.Formula;
using TPLib.Localization;
using UnityEngine.UI;
using TMPro;
using Kingdom.Application.Generic;
using Kingdom.Run.Town;

namespace Kingdom.Run.Villager.Topic.Display
{
    /// <summary>
    /// Base widget that holds the topic and comparison owner last given to it; Refresh and
    /// RefreshText do nothing until a subclass overrides them.
    /// </summary>
    public abstract class TopicDisplay : DynamicLocalizedMonoBehaviour
    {
        protected Topic LinkedTopic { get; private set; }
        protected TopicsOwner OtherVillagerTopicsOwner { get; private set; }

        /// <summary>
        /// Discards TrySwitchLinkedTopic's result and redraws nothing, so callers follow up with
        /// Refresh, as TopicsPanel does.
        /// </summary>
        public virtual void ChangeTopic(Topic newTopic, TopicsOwner otherVillagerTopicsOwner = null)
        {
            TrySwitchLinkedTopic(newTopic, otherVillagerTopicsOwner);
        }

        public virtual void Refresh() { }

        protected override void RefreshText() { }

        /// <summary>
        /// Returns false and leaves state untouched when both the topic and the other owner equal
        /// the stored ones; otherwise stores both and returns true.
        /// </summary>
        protected virtual bool TrySwitchLinkedTopic(Topic newTopic, TopicsOwner otherVillagerTopicsOwner)
        {
            if (LinkedTopic == newTopic && OtherVillagerTopicsOwner == otherVillagerTopicsOwner)
            {
                return false;
            }

            LinkedTopic = newTopic;
            OtherVillagerTopicsOwner = otherVillagerTopicsOwner;

            return true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected virtual void Start() { }
    }
	
    /// <summary>
    /// Composite widget that forwards ChangeTopic and Refresh to each child, letting one display
    /// drive several parts for the same topic.
    /// </summary>
    public class TopicGroupDisplay : TopicDisplay
    {
        [SerializeField] private TopicDisplay[] topicDisplays = default;

        public override void ChangeTopic(Topic newTopic, TopicsOwner otherVillagerTopics = null)
        {
            base.ChangeTopic(newTopic, otherVillagerTopics);

            // Each child gets the same topic and other owner as this group; topicDisplays must be
            // assigned and contain no null entry.
            for (int i = 0; i < topicDisplays.Length; i++)
            {
                topicDisplays[i].ChangeTopic(newTopic, otherVillagerTopics);
            }
        }

        public override void Refresh()
        {
            base.Refresh();

            for (int i = 0; i < topicDisplays.Length; i++)
            {
                topicDisplays[i].Refresh();
            }
        }
    }

    public class TopicIconDisplay : TopicDisplay
    {
        [SerializeField] private Image topicIcon = default;
        [SerializeField] private ScriptableObjectsTopicItems topicItems = default;
        [SerializeField] private Sprite missingSprite = default;

        public override void Refresh()
        {
            base.Refresh();

            // Looks up the icon by topic id. When no item has that id, the null-conditional yields
            // a null sprite, which the check below swaps for missingSprite. LinkedTopic must be
            // set.
            topicIcon.sprite = topicItems.GetItem(LinkedTopic.Id)?.IconSprite;

            if (topicIcon.sprite == null)
            {
                topicIcon.sprite = missingSprite;
            }
        }
    }

    public class TopicNameDisplay : TopicDisplay
    {
        [SerializeField] private TextMeshProUGUI topicText = default;

        public override void Refresh()
        {
            base.Refresh();

            RefreshText();
        }

        protected override void RefreshText()
        {
            // With no topic the label is cleared instead of reading a localization key.
            if (LinkedTopic == null)
            {
                topicText.text = string.Empty;
            }
            else
            {
                topicText.text = Localizer.Get(LinkedTopic.NameLocaKey);
            }
        }
    }

    /// <summary>
    /// Picks background sprite, colour and line sprite from the opinion comparison. Same and
    /// Different have their own sets, and every other opinion, including None when there is no
    /// other villager, gets the neutral set.
    /// </summary>
    public class TopicOpinionBackgroundDisplay : TopicDisplay
    {
        [SerializeField] private Image topicOpinionBackground = default;
        [SerializeField] private Image topicOpinionBackgroundLines = default;
        [SerializeField] private DataColor sameOpinionColor = default;
        [SerializeField] private DataColor differentOpinionColor = default;
        [SerializeField] private DataColor neutralOpinionColor = default;
        [SerializeField] private Sprite sameOpinionBG = default;
        [SerializeField] private Sprite differentOpinionBG = default;
        [SerializeField] private Sprite neutralOpinionBG = default;
        [SerializeField] private Sprite sameOpinionLinesBG = default;
        [SerializeField] private Sprite differentOpinionLinesBG = default;
        [SerializeField] private Sprite neutralOpinionLinesBG = default;

        public override void Refresh()
        {
            base.Refresh();

            // Asks the topic's own owner for the opinion. A null other owner passes a null
            // villager, which GetOtherVillagerTopicOpinion turns into None.
            Topic.TopicOpinion currentTopicOpinion = LinkedTopic.TopicsOwner.GetOtherVillagerTopicOpinion(OtherVillagerTopicsOwner?.Villager, LinkedTopic);
            switch (currentTopicOpinion)
            {
                case Topic.TopicOpinion.Same:
                    topicOpinionBackground.sprite = sameOpinionBG;
                    topicOpinionBackground.color = sameOpinionColor._Color;
                    topicOpinionBackgroundLines.sprite = sameOpinionLinesBG;
                    break;
                case Topic.TopicOpinion.Different:
                    topicOpinionBackground.sprite = differentOpinionBG;
                    topicOpinionBackground.color = differentOpinionColor._Color;
                    topicOpinionBackgroundLines.sprite = differentOpinionLinesBG;
                    break;
                default:
                    topicOpinionBackground.sprite = neutralOpinionBG;
                    topicOpinionBackground.color = neutralOpinionColor._Color;
                    topicOpinionBackgroundLines.sprite = neutralOpinionLinesBG;
                    break;
            }
        }
    }

    public class TopicOpinionIconDisplay : TopicDisplay
    {
        [SerializeField] private Image topicOpinionIcon = default;
        [SerializeField] private Sprite sameOpinionIcon = default;
        [SerializeField] private Sprite differentOpinionIcon = default;

        public override void Refresh()
        {
            base.Refresh();

            Topic.TopicOpinion currentTopicOpinion = LinkedTopic.TopicsOwner.GetOtherVillagerTopicOpinion(OtherVillagerTopicsOwner?.Villager, LinkedTopic);
            // Reactivated first because the default branch below hides the icon; without this, an
            // icon hidden for a neutral topic would stay hidden after the opinion becomes Same or
            // Different.
            if (topicOpinionIcon.isActiveAndEnabled == false)
            {
                topicOpinionIcon.gameObject.SetActive(true);
            }
            switch (currentTopicOpinion)
            {
                case Topic.TopicOpinion.Same:
                    topicOpinionIcon.sprite = sameOpinionIcon;
                    break;
                case Topic.TopicOpinion.Different:
                    topicOpinionIcon.sprite = differentOpinionIcon;
                    break;
                default:
                    // Any opinion other than Same or Different, such as None or NoOpinion, hides
                    // the icon instead of setting a sprite.
                    topicOpinionIcon.gameObject.SetActive(false);
                    break;
            }
        }
    }

    /// <summary>
    /// Lists either the liked or the disliked topics of one villager in a fixed set of display
    /// slots, each compared with an optional other villager.
    /// </summary>
    public class TopicsPanel : MonoBehaviour
    {
        [SerializeField, Tooltip("Display the villager topics liked or disliked.")]
        private bool like = default;
        [SerializeField] private TopicDisplay[] topicDisplays = default;

        public TopicsOwner OtherVillagerTopicsOwner { get; private set; }
        public TopicsOwner LinkedTopicsOwner { get; private set; }

        /// <summary>
        /// Returns at once when both owners are unchanged, so repeated calls don't stack
        /// subscriptions. Otherwise it moves the Refresh subscription from the old linked owner to
        /// the new one and swaps the other owner. It does not refresh by itself; the panel redraws
        /// on the next OnTopicsChanged or an explicit Refresh.
        /// </summary>
        public void ChangeTopics(TopicsOwner newTopicsOwner, TopicsOwner otherTopicsOwner = null)
        {
            if (newTopicsOwner == LinkedTopicsOwner && otherTopicsOwner == OtherVillagerTopicsOwner)
            {
                return;
            }

            // Unsubscribe from previous TopicsOwner:
            if (LinkedTopicsOwner != null)
            {
                LinkedTopicsOwner.OnTopicsChanged -= Refresh;
            }

            LinkedTopicsOwner = newTopicsOwner;
            // This always unsubscribes the old other owner before subscribing the new one, so an
            // unchanged other owner still ends with a single subscription.
            ChangeOtherVillagerTopicsOwner(otherTopicsOwner);

            // Subscribe to new TopicsOwner:
            if (newTopicsOwner != null)
            {
                newTopicsOwner.OnTopicsChanged += Refresh;
            }
        }

        /// <summary>
        /// Can be called alone to change only the comparison villager; like ChangeTopics, it does
        /// not refresh.
        /// </summary>
        public void ChangeOtherVillagerTopicsOwner(TopicsOwner newOtherTopicsOwner)
        {
            // Unsubscribe from previous TopicsOwner:
            if (OtherVillagerTopicsOwner != null)
            {
                OtherVillagerTopicsOwner.OnTopicsChanged -= Refresh;
            }

            OtherVillagerTopicsOwner = newOtherTopicsOwner;

            // Subscribe to new TopicsOwner:
            if (newOtherTopicsOwner != null)
            {
                newOtherTopicsOwner.OnTopicsChanged += Refresh;
            }
        }

        public void Refresh()
        {
            if (topicDisplays != null)
            {
                // Example: with like set to true and topics A liked, B disliked, C liked, the list
                // becomes A and C in dictionary enumeration order. With three displays, slot 0
                // shows A, slot 1 shows C and slot 2 is hidden.
                System.Collections.Generic.List<Topic> filteredTopics = new System.Collections.Generic.List<Topic>();
                if (LinkedTopicsOwner != null
                    && LinkedTopicsOwner.Topics.Count > 0)
                {
                    foreach (Topic topic in LinkedTopicsOwner.Topics.Values)
                    {
                        if (topic.IsLiked == like)
                        {
                            filteredTopics.Add(topic);
                        }
                    }
                }

                for (int i = 0; i < topicDisplays.Length; i++)
                {
                    // Slots past the filtered count are deactivated; topics beyond the number of
                    // slots are not shown.
                    topicDisplays[i].gameObject.SetActive(i < filteredTopics.Count);
                    if (i < filteredTopics.Count)
                    {
                        // The topic is assigned before Refresh because every subclass Refresh
                        // reads LinkedTopic.
                        topicDisplays[i].ChangeTopic(filteredTopics != null ? filteredTopics[i] : null, OtherVillagerTopicsOwner);
                        topicDisplays[i].Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Drops both subscriptions so the owners stop calling Refresh on a destroyed panel.
        /// </summary>
        private void OnDestroy()
        {
            if (LinkedTopicsOwner != null)
            {
                LinkedTopicsOwner.OnTopicsChanged -= Refresh;
            }
            if (OtherVillagerTopicsOwner != null)
            {
                OtherVillagerTopicsOwner.OnTopicsChanged -= Refresh;
            }
        }
    }
}
