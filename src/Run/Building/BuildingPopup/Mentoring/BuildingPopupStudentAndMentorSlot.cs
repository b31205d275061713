/*
 * Groups one mentor slot with its student slots for a single building slot index, and switches
 * between an unlocked and a locked panel. ChangeSlotIndex binds both the group and its mentor
 * slot. Refresh then toggles the panels and, when the slot is unlocked, refreshes the mentor and
 * activates only as many student views as the building's student group has slots. Show subscribes
 * to each student view's villager change so the mentor slot redraws, because its missing-mentor
 * feedback depends on active students; Hide removes these subscriptions.
 */
using DG.Tweening;
using Kingdom.Application.Localisation;
using Kingdom.Run.Building.BuildingPopup.Mentoring;
using Kingdom.Run.Building.BuildingUpgrade;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Villager.Identity.Portrait;
using TPLib;
using TPLib.Log;
using UnityEngine;
using Kingdom.Application.Localisation.TextFormatting;

namespace Kingdom.Run.Building.BuildingPopup.Mentoring
{
    public class BuildingPopupStudentAndMentorSlot : DynamicLocalizedMonoBehaviour
    {
        

        [SerializeField]
        private BuildingPopupMentorSlot mentorSlot;
        /// <summary>
        /// A fixed pool of views; any view beyond the group's student slot count is deactivated by
        /// Refresh.
        /// </summary>
        [SerializeField]
        private BuildingPopupStudentSlot[] studentSlots = null;
        [SerializeField]
        private CanvasGroup unlockedCanvasGroup;
        [SerializeField]
        private CanvasGroup lockedCanvasGroup;

        private Building buildingRef;
        private int buildingSlotIndex;
        public BuildingSlot LinkedBuildingSlot { get; set; }

        /// <summary>
        /// Show and Hide should alternate: two Show calls without a Hide subscribe StudentChanged
        /// twice per view.
        /// </summary>
        public void Hide()
        {
            mentorSlot.Hide();

            for (int i = 0; i < studentSlots.Length; i++)
            {
                studentSlots[i].Hide();
                studentSlots[i].OnVillagerChanged -= StudentChanged;
            }
        }

        public void Show() {
            mentorSlot.Show();

            for (int i = 0; i < studentSlots.Length; i++) {
                studentSlots[i].Show();
                studentSlots[i].OnVillagerChanged += StudentChanged;
            }
        }

        public void ChangeSlotIndex(Building building, int slotIndex)
        {
            buildingRef = building;
            buildingSlotIndex = slotIndex;

            LinkedBuildingSlot = buildingRef.BuildingSlots[buildingSlotIndex];

            mentorSlot.ChangeSlotIndex(building, slotIndex);
        }

        /// <summary>
        /// LinkedBuildingSlot is dereferenced immediately, so ChangeSlotIndex must have run first.
        /// </summary>
        public void Refresh()
        {
            // When locked, the unlocked panel is invisible and ignores raycasts; the locked panel
            // is changed only through its alpha.
            unlockedCanvasGroup.alpha = LinkedBuildingSlot.IsLocked ? 0 : 1;
            unlockedCanvasGroup.blocksRaycasts = !LinkedBuildingSlot.IsLocked;
            lockedCanvasGroup.alpha = LinkedBuildingSlot.IsLocked ? 1 : 0;

            if (!LinkedBuildingSlot.IsLocked)
            {
                mentorSlot.Refresh();

                for (int i = 0; i < studentSlots.Length; i++)
                {
                    // Example: with three views and a group of two student slots, views 0 and 1
                    // are activated and bound, and view 2 is deactivated.
                    studentSlots[i].gameObject.SetActive(i < buildingRef.StudentSlotsGroups[buildingSlotIndex].StudentSlots.Length);
                    if (i < buildingRef.StudentSlotsGroups[buildingSlotIndex].StudentSlots.Length) {
                        studentSlots[i].ChangeVillagerSlot(buildingRef.StudentSlotsGroups[buildingSlotIndex].StudentSlots[i]);
                        studentSlots[i].Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Left empty because the group has no text of its own; its child slots localize
        /// themselves.
        /// </summary>
        protected override void RefreshText() 
        {
        }

        /// <summary>
        /// Only the mentor slot is redrawn; the student views refresh themselves.
        /// </summary>
        protected void StudentChanged(Villager.Villager villager) {
            mentorSlot.Refresh();
        }
    }
}
