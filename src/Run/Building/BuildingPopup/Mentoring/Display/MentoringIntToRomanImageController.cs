/*
 * Extends the Roman numeral display of a worker slot so its digit images switch to an invalid skin
 * when any student in the slot's study group has no mentor.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.Mentoring;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingPopup.Mentoring.Display
{
    public class MentoringIntToRomanImageController : IntToRomanImageController
    {
        public WorkerSlot WorkerSlot { get; set; }
        
        public void ChangeWorkerSlot(WorkerSlot newWorkerSlot)
        {
            // Assigning the same slot again is ignored.
            if (WorkerSlot == newWorkerSlot)
            {
                return;
            }

            WorkerSlot = newWorkerSlot;
        }

        public void Refresh()
        {
            var studentSlotGroup = WorkerSlot.Building.GetStudentSlotGroup(WorkerSlot);
            bool isInvalid = false;
            
            // Uses the same rule as MentoringFeedbackGroup.IsThereAnInvalidStudentSlot: an
            // occupied student slot whose linked mentor slot has no villager marks the group
            // invalid.
            foreach (StudentSlot studentSlot in studentSlotGroup.StudentSlots)
            {
                if (studentSlot?.Villager != null)
                {
                    if (studentSlot?.LinkedMentorSlot?.Villager == null)
                    {
                        isInvalid = true;
                    }
                }
            }

            foreach (int key in PooledRomanObjects.Keys)
            {
                foreach (RomanImage romanImage in PooledRomanObjects[key])
                {
                    // Only active mentoring images are reskinned; inactive pooled ones keep their
                    // old skin until they are shown and refreshed again.
                    if (romanImage is MentoringRomanImage mentoringRomanImage && romanImage.gameObject.activeSelf)
                    {
                        mentoringRomanImage.ChangeSkin(isInvalid);
                    }
                }
            }
        }
    }
}
