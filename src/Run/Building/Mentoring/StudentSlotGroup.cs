/*
 * Groups the student slots that belong to one mentor slot. The three-argument constructor clones
 * each template slot for a given building with CreateInstance and Copy, then links every clone to
 * the mentor slot; the one-argument constructor only wraps an existing array. The queries count or
 * find students using each slot's CanVillagerBeMentored. Init and the save code pass through to
 * each slot by index.
 */
using System;
using Framework.Save;
using TPLib.Debugging;
using UnityEngine;

namespace Kingdom.Run.Building.Mentoring
{
    [Serializable]
    public class StudentSlotGroup : ISerializable
    {
        public StudentSlot[] StudentSlots { get; private set; }

        public StudentSlotGroup(StudentSlot[] newStudentSlots)
        {
            StudentSlots = newStudentSlots;
        }

        public StudentSlotGroup(StudentSlot[] newStudentSlots, BuildingSlot newMentorSlot, Building newBuilding)
        {
            // A null or empty template leaves StudentSlots null; the other members check for that.
            if (newStudentSlots != null && newStudentSlots.Length > 0)
            {
                StudentSlots = new StudentSlot[newStudentSlots.Length];

                for (int i = 0; i < newStudentSlots.Length; i++)
                {
                    StudentSlots[i] = (StudentSlot)newStudentSlots[i].CreateInstance(newBuilding);
                    // The clone has the template's runtime type, receives the template's settings,
                    // and is linked to the mentor after that.
                    StudentSlots[i].Copy(newStudentSlots[i]);

                    StudentSlots[i].SetMentorSlot(newMentorSlot);
                }
            }
        }

        public bool HasActiveStudent
        {
            get
            {
                // If StudentSlots is null, there is no active student.
                if (StudentSlots != null && StudentSlots.Length > 0)
                {
                    // With the base rule this is true if any slot has a villager seated.
                    return Array.Find(StudentSlots, (studentSlot) => studentSlot.CanVillagerBeMentored(studentSlot.Villager)) != null;
                }

                return false;
            }
        }

        public int GetCurrentStudentNb()
        {
            int currentActiveStudentNb = 0;

            for (int i=0; StudentSlots != null && i<StudentSlots.Length; i++)
            {
				// With the base rule, three slots of which two are occupied give 2.
				if (StudentSlots[i].CanVillagerBeMentored(StudentSlots[i].Villager))
				{
					currentActiveStudentNb++;
				}
            }
            
            return currentActiveStudentNb;
        }

        public bool HasVillagerAsStudent(Villager.Villager villager)
        {
	        // Passing null returns true when any slot is empty, because an empty slot's Villager
	        // is null.
	        for (int i = 0; StudentSlots != null && i < StudentSlots.Length; i++)
	        {
		        if (StudentSlots[i].Villager == villager)
		        {
			        return true;
		        }
	        }
            
	        return false;
        }

        public void Init()
        {
            if (StudentSlots != null && StudentSlots.Length > 0)
            {
                for (int i=0; i<StudentSlots.Length; i++)
                {
                    StudentSlots[i].Init();
                }
            }
        }

        #region Serialization
        public void Deserialize(ISerializedData serializedData)
        {
            StudentSlotsGroupSerialized specialSerializedData = (StudentSlotsGroupSerialized)serializedData;

            // Null data, which Serialize writes for an empty group, leaves the slots unchanged.
            if (specialSerializedData != null && specialSerializedData.StudentSlotsSerialized != null && specialSerializedData.StudentSlotsSerialized.Length > 0)
            {
                for (int i = 0; i < specialSerializedData.StudentSlotsSerialized.Length; i++)
                {
                    BuildingProduction.WorkerSlot.WorkerSlotSerialized studentSlotSerialized = specialSerializedData.StudentSlotsSerialized[i];

                    // Saved entries beyond the current slot count are ignored. Slots without a
                    // saved entry keep their state. StudentSlots must not be null whenever the
                    // save has entries.
                    if (i < StudentSlots.Length)
                        StudentSlots[i].Deserialize(studentSlotSerialized);
                }
            }
        }

        public ISerializedData Serialize()
        {
            // An empty group serializes to null rather than to an empty array.
            StudentSlotsGroupSerialized serializedData = null;

            if (StudentSlots != null && StudentSlots.Length > 0)
            {
                serializedData = new StudentSlotsGroupSerialized();
                serializedData.StudentSlotsSerialized = new BuildingProduction.WorkerSlot.WorkerSlotSerialized[StudentSlots.Length];
                
                for (int i=0; i<StudentSlots.Length; i++)
                {
                    // Each slot produces StudentSlotSerialized data, which derives from
                    // WorkerSlotSerialized, so it fits in this array.
                    serializedData.StudentSlotsSerialized[i] = (BuildingProduction.WorkerSlot.WorkerSlotSerialized)StudentSlots[i].Serialize();
                }
            }

            return serializedData;
        }

        public class StudentSlotsGroupSerialized : ISerializedData
        {
            public BuildingProduction.WorkerSlot.WorkerSlotSerialized[] StudentSlotsSerialized { get; set; }
        }
        #endregion
    }
}
