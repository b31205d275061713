/*
 * Manages upgrade panels keyed by upgrade id for one building's upgrades. ChangeUpgrades shows and
 * links each panel whose id the new upgrades contain, and hides and unlinks the rest. Refresh
 * redraws the panels and shows the group canvas when there are upgrades. Awake caches the panel
 * ids, and the group also refreshes when the upgrades' production unlock changes.
 */
using Framework;
using System.Collections.Generic;
using Kingdom.Run.Building.BuildingUpgrade;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;

namespace Kingdom.Run.Building.Display
{
	public class BuildingUpgradeDisplaysGroup : SerializedMonoBehaviour {
        public BuildingUpgrade.BuildingUpgrades LinkedUpgrades { get; protected set; }

        [SerializeField] private Dictionary<string, BuildingUpgradeDisplay> upgradeDisplays;
		[SerializeField] private CanvasGroup upgradesCanvasGroup;

        /// <summary>
        /// Filled in Awake; before that, ChangeUpgrades skips the panels and Refresh returns at
        /// once.
        /// </summary>
        private List<string> upgradeDisplayIds;

        public virtual void ChangeUpgrades(BuildingUpgrade.BuildingUpgrades newUpgrades) {
            if (newUpgrades == LinkedUpgrades) return;

            if (upgradeDisplayIds != null) {
                for (int i = 0; i < upgradeDisplayIds.Count; i++) {
                    bool haveUpgrade = newUpgrades != null && newUpgrades.HasUpgrades && newUpgrades.Upgrades.ContainsKey(upgradeDisplayIds[i]);

                    upgradeDisplays[upgradeDisplayIds[i]].gameObject.SetActive(haveUpgrade);
                    // Hidden panels get a null upgrade, which removes their level-change handler.
                    upgradeDisplays[upgradeDisplayIds[i]].ChangeUpgrade(haveUpgrade ? newUpgrades.Upgrades[upgradeDisplayIds[i]] : null);
                }
            }

            if (LinkedUpgrades != null) LinkedUpgrades.UnlockProduction.OnUnlockProductionChanged -= Refresh;
            LinkedUpgrades = newUpgrades;
            // The Refresh handler moves from the old set to the new one. A null set gets none.
            if (LinkedUpgrades != null) LinkedUpgrades.UnlockProduction.OnUnlockProductionChanged += Refresh;
        }
        public virtual void Refresh() {
            if (upgradeDisplayIds == null) return;

            // Reads LinkedUpgrades directly, so a set of upgrades has to be linked first.
            if (LinkedUpgrades.HasUpgrades) {
                for (int i = 0; i < upgradeDisplayIds.Count; i++) {
                    upgradeDisplays[upgradeDisplayIds[i]].Refresh();
                }
            }

            upgradesCanvasGroup.Display(LinkedUpgrades.HasUpgrades);
        }

		private void Awake() {
			upgradeDisplayIds = new(upgradeDisplays.Keys);
		}
    }
}
