/*
 * Narrows the building popup focus to buildings whose production includes the resource stored in
 * another sequence's data, once that sequence is complete. IsCorrectBuilding first requires that
 * sequence to be Complete and the base building filter to pass. It then fills a cache of matching
 * building ids from Buildings on first need and tests the popup's building against it.
 * InitFocusable runs the base setup and then empties the cache, so the next check looks the
 * resource up again.
 */
namespace Kingdom.Run.Tutorial.SequenceFocus {

    using System;
    using System.Collections.Generic;
    using System.Text;
    using Kingdom.Run.Building;
    using Kingdom.Run.Building.BuildingPopup;
    using Kingdom.Run.Family;
    using Kingdom.Run.House;
    using Kingdom.Run.Resource;
    using Kingdom.Run.Villager;
    using TPLib;
    using UnityEngine;

    public class TutorialBuildingPopupDynamicResourceFocus : TutorialBuildingPopupFocus {
        [SerializeField]
        private TutorialSequence sequenceWithDynamicResource;

        /// <summary>
        /// Ids of configured buildings that produce the sequence's resource. An empty set means not
        /// computed yet, or that no building matched, in which case the scan runs again on the next
        /// check.
        /// </summary>
        private HashSet<string> buildingsIdsRelatedToResource = new HashSet<string>();

        protected override string GetBuildingsInfoText() {
            if (this.Buildings == null || this.Buildings.Length == 0) {
                // Unlike the base class, an empty or null list is shown as a configuration warning
                // here rather than as "any building".
                return $" <color=#FFFF00><b>/!\\ Please select at least one building producing a resource in an upgrade /!\\</b></color>";
            }

            StringBuilder buildingsText = new StringBuilder();
            string separator = ", ";
            for (int i = 0; i < this.Buildings.Length; i++) {
                buildingsText.Append($"<b>{this.Buildings[i]?.Id}</b>" + separator);
            }
            // remove last coma
            buildingsText.Remove(buildingsText.Length - separator.Length, separator.Length);
            return $" for a building among: {buildingsText} producing a <b>resource</b> found in sequence <b>{this.sequenceWithDynamicResource?.Id}</b>";
        }

        protected override void InitFocusable() {
            // The base call reassigns the popup and resets the additional condition to false. The
            // cache is cleared afterwards, so a resource that changed between runs is picked up.
            base.InitFocusable();
            if (this.buildingsIdsRelatedToResource == null) {
                this.buildingsIdsRelatedToResource = new HashSet<string>();
            } else {
                this.buildingsIdsRelatedToResource.Clear();
            }
        }

        protected override bool IsCorrectBuilding(string buildingId) {
            // No building matches until the linked sequence is Complete.
            // sequenceWithDynamicResource must be assigned, because it is read without a null
            // check.
            if (this.sequenceWithDynamicResource.CurrentState != SequenceState.Complete) return false;
            if (!base.IsCorrectBuilding(buildingId)) return false;

            if (this.sequenceWithDynamicResource.SequenceDataList != null
				&& this.sequenceWithDynamicResource.SequenceDataList.Resource != null) {
				// The cache is filled only when empty. If no building produces the resource, it
				// stays empty and the scan repeats on every call.
				if (this.buildingsIdsRelatedToResource.Count == 0) {
					this.TryToInitBuildingsRelatedToResource(this.sequenceWithDynamicResource.SequenceDataList.Resource);
				}
                if (this.buildingsIdsRelatedToResource.Count > 0) {
					return this.buildingsIdsRelatedToResource.Contains(buildingId);
				}
            }
            // Also reached when the sequence has no data list or no resource, so the popup never
            // counts as the right building in that case.
            return false;
        }

        /// <summary>
        /// Will check on each upgrade of each building if upgradeEffect is a ProduceResource and
        /// if resource corresponds to the resourceId we search.
        /// If yes, add the building it to this.buildingsIdsRelatedToResource.
        /// </summary>
        private void TryToInitBuildingsRelatedToResource(Resource resourceToProduce) {
            if (resourceToProduce == null) return;
            Building building;
            Kingdom.Run.Building.BuildingProduction.ResourceAmountWithBonus[] resourcesProduce;
            // Each building's production chain is read with null-conditional steps. Buildings
            // without a produce effect are skipped instead of throwing.
            for (int i = 0; i < this.Buildings.Length; i++) {
                building = this.Buildings[i];
                resourcesProduce = building.BuildingEffects.ProductionsEffects?.ResourceProduction?.ProduceEffect?.ResourcesProduce;
                if (resourcesProduce != null && resourcesProduce.Length > 0) {
                    for (int j = 0; j < resourcesProduce.Length; j++) {
                        // Resources are matched by Id, not by reference. The HashSet already
                        // ignores duplicates, so the Contains test only skips a redundant Add.
                        if (resourcesProduce[j].BaseResource.Resource.Id == resourceToProduce.Id
                            && !this.buildingsIdsRelatedToResource.Contains(building.Id)) {
                            this.buildingsIdsRelatedToResource.Add(building.Id);
                        }
                    }
                }
            }
        }
    }
}
