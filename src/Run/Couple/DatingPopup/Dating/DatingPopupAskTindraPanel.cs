/*
 * Connects the topic cards panel and the reveal button to the current dating profile. Show runs in
 * a set order: it links the profile villager's topics, refreshes the cards, then gives the button
 * its cost and panel before refreshing it. Hide clears the same links in turn.
 */
using Kingdom.Run.Villager.Topic;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup.Dating
{
    public class DatingPopupAskTindraPanel : MonoBehaviour
    {
        #region private attributes
        [SerializeField] private DatingPopupTopicsCardsPanel topicsCardsPanel;
        [SerializeField] private DatingPopupAskTindraButton askTindraButton;
        #endregion
        
        #region public methods
        public void Show()
        {
            // Without a dating space there is no profile to show, so the panel keeps its previous
            // state.
            if (!DatingSpace.Exist()) return;
            topicsCardsPanel.ChangeTopicsOwner(DatingSpace.Instance.DatingProfileVillagerSlot.Villager.TopicsOwner);
            topicsCardsPanel.Refresh();
            askTindraButton.ChangeCost(DatingSpace.Instance.AskTindraResourceCost);
            askTindraButton.ChangeTopicsCardsPanel(topicsCardsPanel);
            // Runs last because the button's Refresh returns early until both the cost and the
            // panel are set.
            askTindraButton.Refresh();
        }

        public void Hide()
        {
            // Passing null unsubscribes the panel from the old owner's topic changes.
            topicsCardsPanel.ChangeTopicsOwner(null);
            askTindraButton.ChangeTopicsCardsPanel(null);
            askTindraButton.ChangeCost(null);
        }
        #endregion
    }
}
