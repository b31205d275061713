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
using TPLib.Localization;
using TPLib.UI.Tooltips;
using UnityEngine.UI;
using Kingdom.Run.Resource.Display;

namespace Kingdom.Run.Building.Display {
    public class PolyvalentUpgradeDisplay : BuildingUpgradeDisplay {
        [SerializeField] private UpgradeResourceInfoLine[] resourceInfoLines;

        private PolyvalentBuildingUpgrade UnlockProductionUpgrade { get { return LinkedUpgrade as PolyvalentBuildingUpgrade; } }

        protected override void RefreshLevel() {
            if (LinkedUpgrade == null) return;

            base.RefreshLevel();

            if (!LinkedUpgrade.BuildingUpgrades.Building.BuildingEffects.ProductionsEffects.HasProdEffects) return;

            // The argument picks the info line; the resource is fixed at produce index 1.
            DisplayLine(0);
        }

        private void DisplayLine(int resourceIndex) {
            // Expects a produce effect that lists at least two resources.
            resourceInfoLines[resourceIndex].TargetedResource = LinkedUpgrade.BuildingUpgrades.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.ResourcesProduce[1].BaseResource.Resource;
            // Current and New get the same rounded amount, so the line shows one value without an
            // arrow.
            resourceInfoLines[resourceIndex].CurrentMultiplier = resourceInfoLines[resourceIndex].NewMultiplier = Mathf.RoundToInt(LinkedUpgrade.BuildingUpgrades.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.ResourcesProduce[1].BaseResource.Amount);

            resourceInfoLines[resourceIndex].Refresh();

            // Unlike the other panels, this one shows the line whenever production effects exist.
            resourceInfoLines[resourceIndex].gameObject.SetActive(true);
        }
    }
}
