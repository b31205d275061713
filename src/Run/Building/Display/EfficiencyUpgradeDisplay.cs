using Framework;
using Kingdom.Run.Building.BuildingUpgrade;
using TMPro;
using TPLib;
using UnityEngine;
using UnityEngine.UI;
using Kingdom.Application.Localisation;
using Sirenix.Utilities;
using Kingdom.Run.Resource;
using Kingdom.Run.Stat;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip;
using TPLib.UI.Tooltips;
using Kingdom.Run.Resource.Display;

namespace Kingdom.Run.Building.Display {
    public class EfficiencyUpgradeDisplay : BuildingUpgradeDisplay {
        [SerializeField] UpgradeResourceInfoLine[] resourceInfoLines;
        [SerializeField] private int resourceIndex;

        public int ResourceIndex { get { return resourceIndex; } }

        private EfficiencyBuildingUpgrade EfficiencyBuildingUpgrade { get { return LinkedUpgrade as EfficiencyBuildingUpgrade; } }

        protected override void RefreshLevel() {
            if (LinkedUpgrade == null) return;

            base.RefreshLevel();

            // Buildings without production effects get only the base redraw, and the line is left
            // untouched.
            if (!LinkedUpgrade.BuildingUpgrades.Building.BuildingEffects.ProductionsEffects.HasProdEffects) return;

            DisplayLine(0, resourceIndex);
        }

        private void DisplayLine(int lineIndex, int resourceIndex) {
            bool displayLine = false;

            // The line shows only when there is a produce effect with a resource at this index;
            // otherwise it is hidden.
            if (LinkedUpgrade.BuildingUpgrades.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect != null && LinkedUpgrade.BuildingUpgrades.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.ResourcesProduce.Length > resourceIndex) {
                displayLine = true;

                resourceInfoLines[lineIndex].TargetedResource = LinkedUpgrade.BuildingUpgrades.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.ResourcesProduce[resourceIndex].BaseResource.Resource;
                // The current value is the boost percentage times the base amount, rounded: a
                // boost of 1.2 on an amount of 5 gives 6.
                resourceInfoLines[lineIndex].CurrentMultiplier = Mathf.RoundToInt(LinkedUpgrade.BuildingUpgrades.GetProductionAtIndex(resourceIndex).BoostProductionPercentage * (float)LinkedUpgrade.BuildingUpgrades.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.ResourcesProduce[resourceIndex].BaseResource.Amount);

                var nextDecreasePercent = 0f;
                var newLevel = EfficiencyBuildingUpgrade.FindNextLevel();
                // When the upgrade is maxed nothing is added, so New equals Current and the line
                // shows a single value.
                if (newLevel != -1) {
                    // The next level's first effect is read as the production boost it adds.
                    // Example: 1.2 plus 0.3 on an amount of 5 gives round(7.5) = 8.
                    nextDecreasePercent = (EfficiencyBuildingUpgrade.UpgradeLevels[newLevel].LevelEffects.UpgradeEffects[0] as BoostProductionUpgradeEffect).RefBoostPercentage;
                }

                resourceInfoLines[lineIndex].NewMultiplier = Mathf.RoundToInt((LinkedUpgrade.BuildingUpgrades.GetProductionAtIndex(resourceIndex).BoostProductionPercentage + nextDecreasePercent) * (float)LinkedUpgrade.BuildingUpgrades.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.ResourcesProduce[resourceIndex].BaseResource.Amount);

                resourceInfoLines[lineIndex].Refresh();
            }

            resourceInfoLines[lineIndex].gameObject.SetActive(displayLine);
        }
            
        protected override void RefreshAvailability() {
            // After the base check, the panel for the second resource is dimmed and unclickable
            // until production is unlocked.
            base.RefreshAvailability();
            
            if (LinkedUpgrade == null) return;

            if (ResourceIndex == 1 && !LinkedUpgrade.BuildingUpgrades.UnlockProduction.UnlockProductionState) {
                UpgradeCanvasGroup.alpha = FullUpgradedAlpha;
                UpgradeCanvasGroup.blocksRaycasts = false;
            }
        }
    }
}
