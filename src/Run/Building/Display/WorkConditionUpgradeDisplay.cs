using Framework;
using Kingdom.Run.Building.BuildingUpgrade;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Resource;
using TMPro;
using TPLib;
using UnityEngine;
using UnityEngine.UI;
using Kingdom.Run.Stat;
using Kingdom.Application.Localisation;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip;
using Sirenix.Utilities;
using TPLib.UI.Tooltips;
using Kingdom.Run.Resource.Display;

namespace Kingdom.Run.Building.Display {
    public class WorkConditionUpgradeDisplay : BuildingUpgradeDisplay {        
        /// <summary>
        /// Index 0 is the health line; index 1 is the line for the other stat.
        /// </summary>
        [SerializeField] private UpgradeStatInfoLine[] statInfoLines;
        [SerializeField] private Stat.Stat healthStat;
        [SerializeField] private Stat.Stat moraleStat;

        /// <summary>
        /// Scratch state set by IsProductionAffected and read by the DisplayLine call right after
        /// it; the values remain from the last effect checked.
        /// </summary>
        private bool isClassBasedStatDecrease;
        private Stat.Stat statAffected;
        private bool isHealth;

        private WorkConditionBuildingUpgrade WorkConditionBuildingUpgrade { get { return LinkedUpgrade as WorkConditionBuildingUpgrade; } }

        protected override void RefreshLevel() {
            if (LinkedUpgrade == null) return;

            base.RefreshLevel();

            if (!LinkedUpgrade.BuildingUpgrades.Building.BuildingEffects.ProductionsEffects.HasProdEffects) return;

            for (int i = 0; i < statInfoLines.Length; i++) {
                DisplayLine(i);
            }
        }

        private void DisplayLine(int lineIndex) {
            // Hidden first; a matching effect shows it again, and when several effects match, the
            // last one fills the line.
            statInfoLines[lineIndex].gameObject.SetActive(false);

            for (int i = 0; i < LinkedUpgrade.BuildingUpgrades.Building.BuildingEffects.ProductionsEffects.Effects.Length; i++) {
                if (IsProductionAffected(lineIndex, LinkedUpgrade.BuildingUpgrades.Building.BuildingEffects.ProductionsEffects.Effects[i])) {
                    DisplayLine(lineIndex, i, isClassBasedStatDecrease, isHealth);
                }
            }
        }

        private void DisplayLine(int lineIndex, int effectIndex, bool isDecreaseStatEffect, bool isHealth) {
            statInfoLines[lineIndex].TargetedStat = statAffected;
            // The current value is the building upgrades' health or moral impact percentage,
            // chosen by the stat kind.
            statInfoLines[lineIndex].CurrentMultiplier = isHealth ? LinkedUpgrade.BuildingUpgrades.HealthImpact.HealthImpactPercentage : LinkedUpgrade.BuildingUpgrades.MoralImpact.MoralImpactPercentage;

            statInfoLines[lineIndex].StatIconName = isHealth ? "Health" : "MoraleGood";

            // When maxed, or when the next level has no matching effect, NewMultiplier equals the
            // current value.
            float nextDecreasePercent = 0;
            statInfoLines[lineIndex].NewMultiplier = statInfoLines[lineIndex].CurrentMultiplier;
            int newLevel = WorkConditionBuildingUpgrade.FindNextLevel();

            if (newLevel != -1) {
                // Takes the first reduce effect of the matching kind in the next level and adds
                // its percentage: a health impact of 0.5 with a reduction of 0.1 gives a new value
                // of 0.6.
                for (int i = 0; i < WorkConditionBuildingUpgrade.UpgradeLevels[newLevel].LevelEffects.UpgradeEffects.Length; i++) {
                    if (isHealth && WorkConditionBuildingUpgrade.UpgradeLevels[newLevel].LevelEffects.UpgradeEffects[i] is ReduceHealthImpactUpgradeEffect) {
                        nextDecreasePercent = (WorkConditionBuildingUpgrade.UpgradeLevels[newLevel].LevelEffects.UpgradeEffects[i] as ReduceHealthImpactUpgradeEffect).RefReducePercentage;
                        statInfoLines[lineIndex].NewMultiplier = LinkedUpgrade.BuildingUpgrades.HealthImpact.HealthImpactPercentage + nextDecreasePercent;
                        break;
                    }
                    else if (!isHealth && WorkConditionBuildingUpgrade.UpgradeLevels[newLevel].LevelEffects.UpgradeEffects[i] is ReduceMoralImpactUpgradeEffect) {
                        nextDecreasePercent = (WorkConditionBuildingUpgrade.UpgradeLevels[newLevel].LevelEffects.UpgradeEffects[i] as ReduceMoralImpactUpgradeEffect).RefReducePercentage;
                        statInfoLines[lineIndex].NewMultiplier = LinkedUpgrade.BuildingUpgrades.MoralImpact.MoralImpactPercentage + nextDecreasePercent;
                        break;
                    }
                }
            }

            statInfoLines[lineIndex].Refresh();

            statInfoLines[lineIndex].gameObject.SetActive(true);
        }

        private bool IsProductionAffected(int lineIndex, BuildingProductionEffect effect) {
            if (effect.Id == "DecreaseStat") {
                statAffected = (effect as DecreaseStatEffect).StatDecreased;
                isClassBasedStatDecrease = false;
                // The health stat is recognised by comparing Ids with the serialized healthStat.
                isHealth = statAffected.Id == healthStat.Id;
                return ((lineIndex == 0 && isHealth)) || (lineIndex == 1 && !isHealth);
            }
            else if (effect.Id == "DecreaseStatByClass") {
                statAffected = (effect as DecreaseStatByClassEffect).StatDecreased;
                isClassBasedStatDecrease = true;
                isHealth = statAffected.Id == healthStat.Id;
                return ((lineIndex == 0 && isHealth)) || (lineIndex == 1 && !isHealth);
            }

            // Other effects leave the scratch fields as they were and match no line.
            return false;
        }
    }
}
