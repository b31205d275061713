/*
 * Shows the single villager looking for a partner, with liked and disliked topics compared against
 * the current profile villager. Start binds the slot display to the single slot, subscribes to
 * both slots and fills the panels once. A new single rebuilds both panels from scratch, while a
 * new profile villager only swaps the other side of the comparison.
 */
using Kingdom.Run.Villager.Slot;
using Kingdom.Run.Villager.Topic.Display;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup.Meeting
{
    public class DatingPopupMeetingSingle : SerializedMonoBehaviour
    {
        #region Public Methods
        public void Hide()
        {
            singleSlotDisplay.Hide();
        }

        public void Show()
        {
            singleSlotDisplay.Show();
        }
        #endregion Public Methods

        #region Private Fields
        [SerializeField] private VillagerSlotDisplay singleSlotDisplay;

        [SerializeField] private TopicsPanel likePanel;
        [SerializeField] private TopicsPanel unlikePanel;
        #endregion Private Fields

        #region Private Methods
        private void OnDestroy()
        {
            if(DatingSpace.Exist())
            {
                DatingSpace.Instance.SingleVillagerSlot.OnVillagerChanged -= RefreshOnVillagerChanged;
                DatingSpace.Instance.DatingProfileVillagerSlot.OnVillagerChanged -= RefreshOnDatingProfileChanged;
            }
        }

        /// <summary>
        /// Both panels are reset with the new single's topics on one side and the current profile
        /// villager's topics on the other; a null villager passes null topics.
        /// </summary>
        private void RefreshOnVillagerChanged(Villager.Villager villager)
        {
            if(!DatingSpace.Exist())
            {
                return;
            }

            likePanel.ChangeTopics(villager?.TopicsOwner, DatingSpace.Instance.DatingProfileVillagerSlot.Villager?.TopicsOwner);
            likePanel.Refresh();

            unlikePanel.ChangeTopics(villager?.TopicsOwner, DatingSpace.Instance.DatingProfileVillagerSlot.Villager?.TopicsOwner);
            unlikePanel.Refresh();
        }

        /// <summary>
        /// Only the compared-against side changes, so the single's topics stay as they were.
        /// </summary>
        private void RefreshOnDatingProfileChanged(Villager.Villager villager)
        {
            likePanel.ChangeOtherVillagerTopicsOwner(villager?.TopicsOwner);
            likePanel.Refresh();

            unlikePanel.ChangeOtherVillagerTopicsOwner(villager?.TopicsOwner);
            unlikePanel.Refresh();
        }

        /// <summary>
        /// Start reads DatingSpace.Instance without an Exist check, so the dating space must
        /// already exist when this component starts.
        /// </summary>
        private void Start()
        {
            DatingSpace.Instance.SingleVillagerSlot.OnVillagerChanged += RefreshOnVillagerChanged;
            DatingSpace.Instance.DatingProfileVillagerSlot.OnVillagerChanged += RefreshOnDatingProfileChanged;
            
            singleSlotDisplay.ChangeVillagerSlot(DatingSpace.Instance.SingleVillagerSlot);
            singleSlotDisplay.Refresh();
            // The events only fire on later changes, so the panels are filled here for the
            // villager already in the slot.
            RefreshOnVillagerChanged(DatingSpace.Instance.SingleVillagerSlot.Villager);
        }
        #endregion Private Methods
    }
}
