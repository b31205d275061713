/*
 * Checks whether a villager works, or does not work, in a given building or at a given work;
 * useWork picks which of the two references is compared by id, and an empty reference widens the
 * check to working anywhere.
 */
using System;
using Framework;
using Kingdom.Run.Town;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Kingdom.Run.Villager.Profiling {
    [Serializable]
    public class WorkingProfiling : Profiling {
        public override string ShortDescription => "TODO Loca";

        [SerializeField, Tooltip("If IsWorking is not checked the villager will have to NOT work in the specified building.")]
        private bool isWorking = true;
        
        [SerializeField]
        [Tooltip("You can use that to specified the exact work or only check if the villager works in a building.")]
        private bool useWork;
        
        [SerializeField]
        private Building.Building building;
        
        [SerializeField]
        private Work.Work work;

        private string BuildingInfoBoxText {
            get {
                if (this.isWorking == false) {
                    return "The villager should NOT work in this building, if no building specified the villager should NOT work at all.";
                }

                return "If no building chosen, all buildings work.";
            }
        }
        
        private string WorkInfoBoxText {
            get {
                if (this.isWorking == false) {
                    return "The villager should NOT work here, if no work specified the villager should NOT work at all.";
                }
                
                return "If no work chosen, all works work.";
            }
        }

        /// <summary>
        /// Each branch sets the result and then logs on its own, so at most one failure message is
        /// written per call.
        /// </summary>
        public override bool HasCharacteristic(Villager villager) {
            bool isWorkingAtBuildingOrWork = true;

            if (this.useWork) {
                if (this.isWorking) {
                    // To pass as working at a work, the villager needs a slot, and when a work is
                    // set the slot's linked work id must match it.
                    isWorkingAtBuildingOrWork = villager.BuildingSlot != null && (this.work == null || villager.BuildingSlot.LinkedWork.Id == this.work.Id);
                } else {
                    // Not working with no work set means having no slot; with a work set, no slot
                    // or a slot linked to another work passes.
                    isWorkingAtBuildingOrWork = this.work == null ? villager.BuildingSlot == null : villager.BuildingSlot == null || (villager.BuildingSlot.LinkedWork.Id != this.work.Id);
                }
                
                if (isWorkingAtBuildingOrWork == false && Profiling.IsLogEnabled) {
                    // The log names the work id, or says anywhere when no work is set.
                    TPLib.TPSingleton<TownManager>.Instance.VillagerOwner.Log(villager.Id + " failed the " + nameof(WorkingProfiling) + " (need to be " + (this.isWorking ? "working" : "not working") + " " + (this.work != null ? ("as " + this.work.Id) : "anywhere") + ")." );
                }
            } else {
                if (this.isWorking) {
                    // The same rule applies with the slot's building id; e.g. with a building set
                    // and the villager in another building, the check fails.
                    isWorkingAtBuildingOrWork = villager.BuildingSlot != null && (this.building == null || villager.BuildingSlot.Building.Id == this.building.Id);
                } else {
                    // With a building set, an unemployed villager or one placed in another
                    // building passes; with none set, only an unemployed one passes.
                    isWorkingAtBuildingOrWork = this.building == null ? villager.BuildingSlot == null : villager.BuildingSlot == null || (villager.BuildingSlot.Building.Id != this.building.Id);
                }
                
                if (isWorkingAtBuildingOrWork == false && Profiling.IsLogEnabled) {
                    TPLib.TPSingleton<TownManager>.Instance.VillagerOwner.Log(villager.Id + " failed the " + nameof(WorkingProfiling) + " (need to be " + (this.isWorking ? "working" : "not working") + " " + (this.building != null ? ("in " + this.building.Id) : "anywhere") + ")." );
                }
            }

            return isWorkingAtBuildingOrWork;
        }
    }
}
