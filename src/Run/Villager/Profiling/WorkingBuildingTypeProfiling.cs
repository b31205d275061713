/*
 * Checks what kind of building slot a villager works in: any slot, an illegal slot, a service
 * slot, or a normal slot whose building's main class matches a configured class. The isWorking
 * flag inverts the requirement, and failures are logged with the expected slot kind.
 */
using System;
using Framework;
using Kingdom.Run.Town;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.Events;

namespace Kingdom.Run.Villager.Profiling {
    [Serializable]
    public class WorkingBuildingTypeProfiling : Profiling {
        /// <summary>
        /// None means any slot at all; Normal means a slot that is neither illegal nor service.
        /// </summary>
        public enum BuildingSlotType {
            None, Normal, Illegal, Service
        }

        public override string ShortDescription => "TODO Loca";
        
        private bool ShowBuildingClass => this.buildingSlotType == BuildingSlotType.Normal;

        private bool ShowBuildingServiceWarning => this.buildingSlotType == BuildingSlotType.Service;

        private string ClassInfoBoxText {
            get {
                if (isWorking == false) {
                    return "The villager should NOT work in a normal building with this class, if no class specified the villager should NOT work in a normal classless building.";
                }

                return "If no class chosen, the villager will need to work in a normal classless slot.";
            }
        }

        [SerializeField]
        [Tooltip("If IsWorking is not checked the villager will have to NOT work in the specified building type.")]
        private bool isWorking = true;

        [SerializeField]
        private BuildingSlotType buildingSlotType = BuildingSlotType.Normal;
        
        [SerializeField]
        [Tooltip("$" + nameof(ClassInfoBoxText))]
        private Class.Class buildingClass;

        #region Profiling

        public override bool HasCharacteristic(Villager villager) {
            bool hasProfile = true;

            if (this.buildingSlotType == BuildingSlotType.None) {
                // For None, the villager passes when having a slot matches isWorking; an
                // unemployed villager passes only when isWorking is false.
                hasProfile = this.isWorking == (villager.BuildingSlot != null);

            } else {
                // Each cast yields null when there is no slot or the slot is of another type, so
                // the checks below can test the slot kind with a null check.
                var illegalSlot = villager.BuildingSlot != null ? villager.BuildingSlot as Building.BuildingIllegal.BuildingIllegalSlot : null;
                var serviceSlot = villager.BuildingSlot != null ? villager.BuildingSlot as Building.BuildingServiceSlot : null;

                if (this.buildingSlotType == BuildingSlotType.Illegal) {
                    hasProfile = this.isWorking == (illegalSlot != null);
                } else if (this.buildingSlotType == BuildingSlotType.Service) {
                    hasProfile = this.isWorking == (serviceSlot != null);
                } else {
                    if (this.isWorking) {
                        // Normal requires a slot that is neither illegal nor service and whose
                        // building's main class equals buildingClass; when buildingClass is empty,
                        // only a classless main class matches.
                        hasProfile = villager.BuildingSlot != null && illegalSlot == null && serviceSlot == null && villager.BuildingSlot.Building.BuildingProfile.BuildingMainClass == this.buildingClass;
                    } else {
                        // This is the exact negation of the working case: no slot, an illegal or
                        // service slot, or a different main class all pass.
                        hasProfile = villager.BuildingSlot == null || illegalSlot != null || serviceSlot != null || villager.BuildingSlot.Building.BuildingProfile.BuildingMainClass != this.buildingClass;
                    }
                }
            }
            
            if (hasProfile == false && Profiling.IsLogEnabled) {
                // The normal case names the class, or classless when none is set; other types name
                // the slot type, or any for None.
                if (this.buildingSlotType == BuildingSlotType.Normal) {
                    TPLib.TPSingleton<TownManager>.Instance.VillagerOwner.Log(villager.Id + " failed the " + nameof(WorkingBuildingTypeProfiling) + " (need to be " + (this.isWorking ? "working" : "not working") + " in a " + (buildingClass ? buildingClass.Id : "classless") + " normal building)." );
                } else {
                    TPLib.TPSingleton<TownManager>.Instance.VillagerOwner.Log(villager.Id + " failed the " + nameof(WorkingBuildingTypeProfiling) + " (need to be " + (this.isWorking ? "working" : "not working") + " in " + (this.buildingSlotType != BuildingSlotType.None ? ("a " + this.buildingSlotType) : "any") + " building slot)." );
                }
            }
            
            return hasProfile;
        }

        #endregion
    }
}
