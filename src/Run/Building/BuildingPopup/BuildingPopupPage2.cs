/*
 * Shows the mentor and student slots of a building on the popup's second page. Refresh builds an
 * order of slot indexes, binds the first displays to those indexes and hides the rest, then
 * switches the background between production and service. Slots with no worker while students are
 * active come first, followed by the other unlocked slots. One locked slot is added only when
 * exactly one other slot is listed.
 */
using UnityEngine;
using UnityEngine.UI;

using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.BuildingPopup.Mentoring;
using System.Collections.Generic;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class BuildingPopupPage2 : MonoBehaviour
    {
        [SerializeField]
        private BuildingPopupStudentAndMentorSlot[] studentAndMentorSlots;

        [SerializeField]
        private Scrollbar mentorAndStudentsScrollbar;
        [SerializeField]
        private ScrollRect mentorAndStudentScrollRect;

        public ScrollRect MentorAndStudentScrollRect { get { return mentorAndStudentScrollRect; } }

        [SerializeField]
        private GameObject productionBuildingBG;
        [SerializeField]
        private GameObject serviceBuildingBG;

        /// <summary>
        /// Scratch lists that each RefreshSlotsOrder call clears and fills again; they are kept as
        /// fields so they are reused between refreshes.
        /// </summary>
        private List<int> missingMentorSlots = new List<int>();
        private List<int> unlockedWorkerSlots = new List<int>();
        private List<int> lockedWorkerSlots = new List<int>();
        private List<int> slotsIndexesOrder = new List<int>();

        /// <summary>
        /// Finds the display whose linked slot holds the same villager as workerSlot, hidden
        /// displays included, or returns null. Matching is by villager, so an empty workerSlot
        /// matches the first display whose slot is empty or unlinked.
        /// </summary>
        public RectTransform FindStudentAndMentorSlotReference(WorkerSlot workerSlot)
        {
            foreach (BuildingPopupStudentAndMentorSlot slot in studentAndMentorSlots)
            {
                if (slot.LinkedBuildingSlot?.Villager == workerSlot.Villager)
                    return slot.gameObject.transform as RectTransform;
            }
            
            return null;
        }

        public void Hide()
        {
            for (int i = 0; i < studentAndMentorSlots.Length; i++)
            {
                studentAndMentorSlots[i].Hide();
            }
        }

        public void Show()
        {
            for (int i = 0; i < studentAndMentorSlots.Length; i++)
            {
                studentAndMentorSlots[i].Show();
            }
        }

        public void Refresh(Building building)
        {
            // Buildings without mentoring leave the page unchanged.
            if (building.HasMentoring)
            {
                RefreshSlotsOrder(building);

                for (int i = 0; i < studentAndMentorSlots.Length; i++)
                {
                    studentAndMentorSlots[i].gameObject.SetActive(i < slotsIndexesOrder.Count);

                    if (i < slotsIndexesOrder.Count)
                    {
                        studentAndMentorSlots[i].ChangeSlotIndex(building, slotsIndexesOrder[i]);
                        studentAndMentorSlots[i].Refresh();
                    }
                }

                bool isService = building?.BuildingEffects?.ProductionsEffects?.ServiceModification?.ServiceEffect != null;
                productionBuildingBG.SetActive(!isService);
                serviceBuildingBG.SetActive(isService);

                // The scrollbar gets one step fewer than the visible slots, with a minimum of 1;
                // for example, 3 slots give 2 steps and 1 slot gives 1.
                mentorAndStudentsScrollbar.numberOfSteps = Mathf.Max(1, slotsIndexesOrder.Count - 1);
            }
        }

        protected void RefreshSlotsOrder(Building building)
        {
            slotsIndexesOrder.Clear();
            missingMentorSlots.Clear();
            unlockedWorkerSlots.Clear();
            lockedWorkerSlots.Clear();

            // Only indexes that have both a display and a building slot are sorted.
            // StudentSlotsGroups is read with the same index, so it needs an entry for each
            // unlocked building slot.
            for (int i = 0; i < studentAndMentorSlots.Length; i++)
            {
                if (i < building.BuildingSlots.Length)
                {
                    if (building.BuildingSlots[i].IsLocked)
                    {
                        // Only the first locked slot is kept.
                        if (lockedWorkerSlots.Count == 0)
                            lockedWorkerSlots.Add(i);
                    }
                    else if (building.BuildingSlots[i].Villager == null 
                        && building.StudentSlotsGroups[i].HasActiveStudent)
                    {
                        missingMentorSlots.Add(i);
                    }
                    else
                    {
                        unlockedWorkerSlots.Add(i);
                    }
                }
            }

            slotsIndexesOrder.AddRange(missingMentorSlots);
            slotsIndexesOrder.AddRange(unlockedWorkerSlots);

            // With slots [open, locked, locked], the order is 0 and then 1; with two open slots,
            // no locked slot is shown.
            if (slotsIndexesOrder.Count == 1)
            {
                slotsIndexesOrder.AddRange(lockedWorkerSlots);
            }
        }
    }
}
