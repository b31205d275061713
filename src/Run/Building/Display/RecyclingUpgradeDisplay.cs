/*
 * Recycling upgrade panel: after the base level redraw, it fills one info line per resource need
 * condition of the building. Each line shows the needed amount scaled by the current need
 * reduction and by the reduction after the next level. Lines without a matching condition are
 * hidden.
 */
using Framework;
using Kingdom.Run.Building.BuildingUpgrade;
using TMPro;
using TPLib;
using UnityEngine;
using Kingdom.Run.Resource;
using Kingdom.Run.Stat;
using Kingdom.Application.Localisation;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip;
using Sirenix.Utilities;
using TPLib.UI.Tooltips;
using UnityEngine.UI;
using Kingdom.Run.Resource.Display;

namespace Kingdom.Run.Building.Display {
    public class RecyclingUpgradeDisplay : BuildingUpgradeDisplay {
        [SerializeField] private UpgradeResourceInfoLine[] resourceInfoLines;

        private RecyclingBuildingUpgrade RecyclingBuildingUpgrade { get { return LinkedUpgrade as RecyclingBuildingUpgrade; } }

        protected override void RefreshLevel() {
            if (LinkedUpgrade == null) return;

            base.RefreshLevel();

            // Gated on need conditions, not on production effects.
            if (!LinkedUpgrade.BuildingUpgrades.Building.BuildingEffects.ProductionsEffects.HasConditions) return;

            // Line i shows need condition i.
            for (int i = 0; i < resourceInfoLines.Length; i++) {
                DisplayLine(i);
            }
        }

        private void DisplayLine(int resourceIndex) {
            bool displayLine = false;

            if (LinkedUpgrade.BuildingUpgrades.Building.BuildingEffects.ProductionsEffects.ResourceNeed.NeedConditions != null && LinkedUpgrade.BuildingUpgrades.Building.BuildingEffects.ProductionsEffects.ResourceNeed.NeedConditions.Count > resourceIndex) {
                displayLine = true;

                resourceInfoLines[resourceIndex].TargetedResource = LinkedUpgrade.BuildingUpgrades.Building.BuildingEffects.ProductionsEffects.ResourceNeed.NeedConditions[resourceIndex].ResourceCost.BaseResource.Resource;
                // Example: a reduction percentage of 0.8 on a need of 10 gives 8.
                resourceInfoLines[resourceIndex].CurrentMultiplier = Mathf.RoundToInt(LinkedUpgrade.BuildingUpgrades.Need.ReduceNeedPercentage * LinkedUpgrade.BuildingUpgrades.Building.BuildingEffects.ProductionsEffects.ResourceNeed.NeedConditions[resourceIndex].ResourceCost.BaseResource.Amount);

                var nextDecreasePercent = 0f;
                var newLevel = RecyclingBuildingUpgrade.FindNextLevel();
                if (newLevel != -1) {
                    // The next level's first effect is read as a need reduction and added to the
                    // current one; with 0.8 and 0.1 on a need of 10, the new value is 9. A maxed
                    // upgrade adds nothing and shows one value.
                    nextDecreasePercent = (RecyclingBuildingUpgrade.UpgradeLevels[newLevel].LevelEffects.UpgradeEffects[0] as ReduceNeedUpgradeEffect).RefReducePercentage;
                }

                resourceInfoLines[resourceIndex].NewMultiplier = Mathf.RoundToInt((LinkedUpgrade.BuildingUpgrades.Need.ReduceNeedPercentage + nextDecreasePercent) * LinkedUpgrade.BuildingUpgrades.Building.BuildingEffects.ProductionsEffects.ResourceNeed.NeedConditions[resourceIndex].ResourceCost.BaseResource.Amount);

                resourceInfoLines[resourceIndex].Refresh();
            }

            // Lines past the last condition stay hidden.
            resourceInfoLines[resourceIndex].gameObject.SetActive(displayLine);
        }
    }
}
