/*
 * Counts distinct villagers mentored since the game began. It derives from
 * VillagerSavedDataTracker, whose set of villager ids lets each villager count once:
 * StudentSlot.OnVillagerMentored may report the same villager repeatedly, but only the first
 * report adds one. The id set is serialized with the value, so the deduplication survives a save
 * and load.
 */
using TPLib;
using UnityEngine;
using FMODUnity;
using System.Linq;
using Framework.Save;

namespace Kingdom.Run.TrackedData.DataTracker.VillagerDataTracker
{
    [CreateAssetMenu(fileName = "Villager Mentored From Start Data Tracker 01",
        menuName = "Kingdom/Data Tracker/Villager/New Villager Mentored From Start",
        order = 0)]
    public class VillagerMentoredFromStartDataTracker : VillagerSavedDataTracker
    {
        public override string EditorOnlyDescription
        {
            get
            {
                return "Sum of the " + SurroundTextWithColor("mentored", "FFFF00") + " villager nb from the start of the game";
            }
        }

        public override FloatDataTracker CreateInstance()
        {
            return CreateInstance<VillagerMentoredFromStartDataTracker>();
        }

        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            Building.Mentoring.StudentSlot.OnVillagerMentored += IncrementMentoredVillager;
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            Building.Mentoring.StudentSlot.OnVillagerMentored -= IncrementMentoredVillager;
        }

        private void IncrementMentoredVillager(Villager.Villager mentoredVillager)
        {
            if (!CanRegisterData)
                return;

            // Registering the id alongside the increment keeps the set and the count in step.
            // After villagers A, B, A are mentored, the value is 2 and the set holds A and B.
            if (!IsVillagerRegistered(mentoredVillager.Id))
            {
                RegisterVillager(mentoredVillager.Id);
                IncrementCurrentValue(1);
                TrackedDataManager.Instance.DataTrackersOwner.Log(
                    $"{Id}, villager mentored ! total mentored so far: {CurrentValue}");
            }
        }
    }
}
