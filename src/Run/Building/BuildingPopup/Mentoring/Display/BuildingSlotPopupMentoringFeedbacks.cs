/*
 * Drives the feedback area under a worker slot in the building popup. The background switches to
 * an error sprite when any student holds a slot without a mentor, and a Roman numeral shows the
 * worker slot's position. ChangeWorkerSlot moves the Refresh subscriptions from the old worker
 * slot and its student slots to the new ones. It then hands the slot to the feedback group and the
 * numeral controller and refreshes once.
 */
using System;
using Kingdom.Application.Generic;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Villager;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Building.BuildingPopup.Mentoring.Display
{
    public class BuildingSlotPopupMentoringFeedbacks : SerializedMonoBehaviour
    {
        [SerializeField] private MentoringFeedbackGroup mentoringFeedbackGroup;
        [SerializeField] private Image buildingSlotBg;
        [SerializeField] private Sprite normalBg;
        [SerializeField] private Sprite errorBg;
        [SerializeField] private MentoringIntToRomanImageController mentoringIntToRomanImageController;

        public WorkerSlot WorkerSlot { get; set; }

        public void ChangeWorkerSlot(WorkerSlot newWorkerSlot)
        {
            // Unsubscribing before the swap keeps the old slots from refreshing this display after
            // it shows another slot.
            if (WorkerSlot != null)
            {
                WorkerSlot.OnSlotChanged -= Refresh;
                foreach (StudentSlot studentSlot in WorkerSlot.Building.GetStudentSlotGroup(WorkerSlot).StudentSlots)
                {
                    studentSlot.OnSlotChanged -= Refresh;
                }
            }
            
            WorkerSlot = newWorkerSlot;

            if (WorkerSlot != null)
            {
                WorkerSlot.OnSlotChanged += Refresh;
                foreach (StudentSlot studentSlot in WorkerSlot.Building.GetStudentSlotGroup(WorkerSlot).StudentSlots)
                {
                    studentSlot.OnSlotChanged += Refresh;
                }
            }

            mentoringFeedbackGroup?.ChangeStudentGroup(newWorkerSlot);
            mentoringIntToRomanImageController?.ChangeWorkerSlot(newWorkerSlot);
            Refresh();
        }
        
        public void Refresh()
        {
            // With no feedback group the check falls back to false and the normal background is
            // used.
            buildingSlotBg.sprite = mentoringFeedbackGroup?.IsThereAnInvalidStudentSlot() ?? false
                ? errorBg
                : normalBg;

            if (mentoringIntToRomanImageController != null && WorkerSlot != null)
            {
                // The numeral is the slot's zero-based index plus one, so the entry at index 2 of
                // BuildingSlots shows III; the numeral is enabled only when the building has
                // mentoring.
                mentoringIntToRomanImageController.ToRoman(Array.IndexOf(WorkerSlot.Building.BuildingSlots, WorkerSlot) + 1);
                mentoringIntToRomanImageController.enabled = WorkerSlot.Building.HasMentoring;
            }

            mentoringFeedbackGroup?.Refresh();
            if (WorkerSlot != null)
            {
                mentoringIntToRomanImageController?.Refresh();
            }
        }
    }
}
