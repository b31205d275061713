/*
 * Passes a villager when at least one known parent holds a building slot whose linked work has the
 * same id as the configured work; it writes no log on failure.
 */
using UnityEngine;
using static TPLib.Localization.Localizer;

namespace Kingdom.Run.Villager.Profiling {
    public class ParentWorkProfiling : Profiling {
        public override string ShortDescription { get; }

        [SerializeField] private Work.Work parentWork;

        public override bool HasCharacteristic(Villager villager) {
            // Unknown parents fail at once, before either parent reference is read.
            if (!villager.Legacy.Relative.ParentsKnown) {
                return false;
            }

            Villager parentOne = villager.Legacy.Relative.ParentOwner;
            Villager parentTwo = villager.Legacy.Relative.ParentPartner;
            return (parentOne != null && parentOne.BuildingSlot != null && parentOne.BuildingSlot.LinkedWork.Id == this.parentWork.Id) ||
                   (parentTwo != null && parentTwo.BuildingSlot != null && parentTwo.BuildingSlot.LinkedWork.Id == this.parentWork.Id);
        }
    }
}
