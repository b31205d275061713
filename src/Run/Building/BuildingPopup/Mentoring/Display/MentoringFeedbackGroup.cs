/*
 * Keeps a pooled row of feedback buttons, one per student slot in a worker slot's study group, and
 * reports whether the group has any student without a mentor. ChangeStudentGroup sizes the pool to
 * the group and wires each button to the mentor and its student slot. Refresh then updates only
 * the buttons that are showing.
 */
using System.Collections.Generic;
using Kingdom.Application.Generic;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.Mentoring;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingPopup.Mentoring.Display
{
    public class MentoringFeedbackGroup : SerializedMonoBehaviour
    {
        [SerializeField] private RectTransform parent;
        [SerializeField] private MentoringFeedbackButton mentoringFeedbackButtonPrefab;
        [SerializeField] private List<MentoringFeedbackButton> mentoringFeedbackButtonPooled;

        public WorkerSlot WorkerSlot { get; set; }
        
        public void ChangeStudentGroup(WorkerSlot workerSlot)
        {
            WorkerSlot = workerSlot;
            
            var studentSlotGroup = workerSlot.Building.GetStudentSlotGroup(workerSlot);
            
            // The callback pairs each pooled button with the student slot at the same index and
            // refreshes it.
            Helpers.RefreshPooledInstantiation(mentoringFeedbackButtonPrefab, parent, 
                studentSlotGroup.StudentSlots.Length, ref mentoringFeedbackButtonPooled,
                (i, button) =>
                {
                    button.ChangeMentorSlotRef(workerSlot);
                    button.ChangeStudentSlot(studentSlotGroup.StudentSlots[i]);
                    button.Refresh();
                });
        }

        public bool IsThereAnInvalidStudentSlot()
        {
            var studentSlotGroup = WorkerSlot.Building.GetStudentSlotGroup(WorkerSlot);
            bool isInvalid = false;

            // Scans every slot without stopping early. An empty student slot never counts; only an
            // occupied one whose linked mentor slot is empty or missing does. For example,
            // students in slots 1 and 3 with only slot 1's mentor present gives true.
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

            return isInvalid;
        }

        public void Refresh()
        {
            foreach (MentoringFeedbackButton mentoringFeedbackButton in mentoringFeedbackButtonPooled)
            {
                if (!mentoringFeedbackButton.Hidden)
                {
                    mentoringFeedbackButton.Refresh();
                }
            }
        }
    }
}
