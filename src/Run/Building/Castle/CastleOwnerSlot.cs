/*
 * A castle worker slot with a penalty that also serves as the castle's liveable slot and can take
 * students. Assigning a villager runs the base assignment first and then raises the static
 * OnVillagerAddedToCastleOwnerSlot, but only when a villager is added, not when the slot is
 * cleared. The mentoring gauge fills only while the base gauge can, an adult holds the slot, the
 * building has mentoring effects and the student group has an active student. Its duration comes
 * from the town's mentoring settings.
 */
using System;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.House;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using TPLib;
using TPLib.Log;

namespace Kingdom.Run.Building.Castle
{
    [Serializable]
    public class CastleOwnerSlot : CastleWorkerPenaltySlot, ILiveableSlot, ICanHaveStudents
    {
        #region Events and Delegates

        public static event Action<BuildingSlot, Villager.Villager> OnVillagerAddedToCastleOwnerSlot = (a, b) => { };

        #endregion


        #region Properties

        public ILiveable Liveable => Castle;

        public StudentSlotGroup StudentSlotGroup { get; set; }

        /// <summary>
        /// Counts as adult at an aging step id of 3 or above. An empty slot counts as not adult.
        /// </summary>
        protected bool IsVillagerAdult { get => Villager != null && (int)Villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId >= 3; }

        #endregion


        #region Methods

        public CastleOwnerSlot(Castle newBuilding) : base(newBuilding) { }
        public override void ChangeVillager(Villager.Villager newVillager)
        {
            #region IGNORE_IF_SAME
            if (newVillager == Villager)
                return;
            #endregion

            base.ChangeVillager(newVillager);

            if (newVillager != null)
            {
                OnVillagerAddedToCastleOwnerSlot(this, newVillager);
            }
        }

        public override BuildingSlot CreateInstance(Building building)
        {
            return new CastleOwnerSlot(building as Castle);
        }

        /// <summary>
        /// StudentSlotGroup is read only after the other checks pass, so it must be set by then.
        /// </summary>
        protected override bool CanFillMentoringGauge()
        {
            return CanFillGauge() &&
                   Villager != null &&
                   IsVillagerAdult &&
                   Building.HasMentoringEffects &&
                   StudentSlotGroup.HasActiveStudent;
        }

        protected override void InitMentoringGaugeTime()
        {
            if (!Building.HasMentoringEffects)
                return;

            MentoringGaugeCompleteTime = TownManager.Instance.MentoringOwner.Settings.MentorEffectsTime;
        }

        protected override void TriggerMentoringGaugeEffect()
        {
            if (!Building.HasMentoringEffects)
                return;

            TownManager.Instance.MentoringOwner.MentorEffects.TriggerEffects(this);
        }

        #endregion
    }
}
