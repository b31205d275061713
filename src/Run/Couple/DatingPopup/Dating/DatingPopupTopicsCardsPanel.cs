/*
 * Manages the row of topic cards for one topics owner and tracks whether the row has been
 * revealed. ChangeTopicsOwner moves a topics-changed subscription to the new owner and calls
 * InitCards. InitCards shuffles the owner's topics, deals them to the boxes and, by default,
 * conceals them and clears the revealed flag. When topics change, the cards are re-dealt but keep
 * their revealed state, then refresh.
 */
using System.Collections.Generic;
using Framework;
using Kingdom.Run.Villager.Topic;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup.Dating
{
    public class DatingPopupTopicsCardsPanel : MonoBehaviour
    {

        #region public properties
        /// <summary>
        /// Read by the ask button to decide whether revealing is still possible. It is set once per
        /// deal by RevealCards.
        /// </summary>
        public bool HaveCardsBeenRevealed { get; private set; }
        public TopicsOwner LinkedTopicsOwner { get; private set; }
        #endregion

        #region private attributes
        [SerializeField] private DatingPopupTopicCardBox[] topicsCardsBoxes;
        #endregion

        #region public methods

        public void ChangeTopicsOwner(TopicsOwner newTopicsOwner)
        {
            // Setting the same owner again still re-deals, so reopening the popup reshuffles and
            // conceals the cards.
            if (newTopicsOwner == LinkedTopicsOwner)
            {
                InitCards();
                return;
            }

            if (LinkedTopicsOwner != null)
            {
                LinkedTopicsOwner.OnTopicsChanged -= RefreshTopics;
            }

            LinkedTopicsOwner = newTopicsOwner;
            
            if (newTopicsOwner != null)
            {
                newTopicsOwner.OnTopicsChanged += RefreshTopics;
            }

            InitCards();
        }
        
        public void Refresh()
        {
            for (int i = 0; i < topicsCardsBoxes.Length; i++)
            {
                topicsCardsBoxes[i].Refresh();
            }
        }

        public void RevealCards()
        {
            // Guarded so a second call neither re-reveals nor restarts the card delays.
            if (HaveCardsBeenRevealed) return;
            HaveCardsBeenRevealed = true;
            for (int i = 0; i < topicsCardsBoxes.Length; i++)
            {
                topicsCardsBoxes[i].Reveal();
            }
        }

        protected void InitCards(bool resetRevealed = true)
        {
            // With no owner the revealed flag is not reset, so it keeps its last value until an
            // owner is set.
            if (LinkedTopicsOwner == null) return;
            if (resetRevealed)
            {
                HaveCardsBeenRevealed = false;
            }
            
            var topics = new List<Topic>();

            // Only the values of the owner's topic pairs are used; the keys are ignored.
            foreach (var pair in LinkedTopicsOwner.Topics)
            {
                topics.Add(pair.Value);
            }
            TPHelpers.Shuffle(topics);

            for (int i = 0; i < topicsCardsBoxes.Length; i++)
            {
                // With 5 topics and 3 boxes, the first 3 shuffled topics are shown. With 2 topics
                // and 3 boxes, the third box keeps whatever topic it had before.
                if (i >= topics.Count) continue;
                topicsCardsBoxes[i].ChangeTopic(topics[i]);
                if (resetRevealed)
                {
                    topicsCardsBoxes[i].Conceal();
                }
            }
        }

        protected void RefreshTopics()
        {
            // Passes false so a topic change after reveal does not hide cards the player paid to
            // see.
            InitCards(false);
            Refresh();
        }
        #endregion
    }
}
