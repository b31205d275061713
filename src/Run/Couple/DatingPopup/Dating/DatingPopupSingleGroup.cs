/*
 * Shows the single villager waiting to be matched and the button that submits them to matchmaking.
 * ChangeSingleSpace moves a villager-changed subscription from the old space to the new one and
 * rebinds the slot display. Each change then runs Refresh, which shows the first dialogue when no
 * villager is present and the matchmaking button when one is.
 */
using Kingdom.Run.Villager;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup.Dating
{
    using Sirenix.OdinInspector;

    public class DatingPopupSingleGroup : SerializedMonoBehaviour
    {
        #region public properties

        public SingleSpace LinkedSingleSpace { get; private set; }
        #endregion

        #region private attributes
        [SerializeField] private DatingPopupSingleSlot singleDatingSlot;
        [SerializeField] private Canvas firstDialogueCanvas;
        [SerializeField] private GameObject startMatchmakingGameObject;
        #endregion

        #region public methods

        public void ChangeSingleSpace(SingleSpace newSingleSpace)
        {
            // Re-linking the same space returns at once, so the handler is never subscribed twice.
            if (newSingleSpace == LinkedSingleSpace) return;
            if (LinkedSingleSpace != null)
            {
                LinkedSingleSpace.SingleVillagerSlot.OnVillagerChanged -= RefreshOnVillagerChanged;
            }
            if (newSingleSpace != null)
            {
                newSingleSpace.SingleVillagerSlot.OnVillagerChanged += RefreshOnVillagerChanged;
            }
            LinkedSingleSpace = newSingleSpace;
            // A null space passes a null slot to the display.
            singleDatingSlot.ChangeVillagerSlot(LinkedSingleSpace?.SingleVillagerSlot);
            singleDatingSlot.Refresh();
        }
        
        public void Hide()
        {
            singleDatingSlot.Hide();
        }

        /// <summary>
        /// Expects a linked space; the click is only meaningful when a villager is shown.
        /// </summary>
        public void OnStartMatchmakingClick()
        {
            LinkedSingleSpace.SubmitSingleVillager();
        }

        public void Refresh(Villager.Villager newVillager = null)
        {
            // The event argument wins. When it is null, the slot's current villager is read
            // instead, which requires a linked space.
            newVillager = newVillager ?? LinkedSingleSpace.SingleVillagerSlot.Villager;
            // The two UI states exclude each other: the first dialogue is shown with no villager,
            // and the matchmaking button with one.
            firstDialogueCanvas.enabled = newVillager == null;
            startMatchmakingGameObject.SetActive(newVillager != null);
        }
        
        public void Show()
        {
            singleDatingSlot.Show();
        }

        private void RefreshOnVillagerChanged(Villager.Villager newVillager)
        {
            Refresh(newVillager);
        }        
        #endregion
    }
}
