using Framework;
using System.Collections.Generic;
using Kingdom.Run.Building.BuildingUpgrade;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;

namespace Kingdom.Run.Building.Display
{
	/// <summary>
	/// Shows the upgrade panels of one building, keyed by upgrade id. Panels whose id the building
	/// lacks are hidden and unlinked.
	/// </summary>
	public class BuildingUpgradeDisplaysGroup : SerializedMonoBehaviour {
        public BuildingUpgrade.BuildingUpgrades LinkedUpgrades { get; protected set; }

        [SerializeField] private Dictionary<string, BuildingUpgradeDisplay> upgradeDisplays;
		[SerializeField] private CanvasGroup upgradesCanvasGroup;

        private List<string> upgradeDisplayIds;

        public virtual void ChangeUpgrades(BuildingUpgrade.BuildingUpgrades newUpgrades) {
            if (newUpgrades == LinkedUpgrades) return;

            // Before Awake the id list is null and the panels are left untouched.
            if (newUpgrades != null && upgradeDisplayIds != null) {
                for (int i = 0; i < upgradeDisplayIds.Count; i++) {
                    bool haveUpgrade = newUpgrades.HasUpgrades && newUpgrades.Upgrades.ContainsKey(upgradeDisplayIds[i]);

                    upgradeDisplays[upgradeDisplayIds[i]].gameObject.SetActive(haveUpgrade);
                    upgradeDisplays[upgradeDisplayIds[i]].ChangeUpgrade(haveUpgrade ? newUpgrades.Upgrades[upgradeDisplayIds[i]] : null);
                }
            }

            LinkedUpgrades = newUpgrades;
            // Each call with a different set adds another Refresh handler and never removes the
            // old one. A null set throws here.
            LinkedUpgrades.UnlockProduction.OnUnlockProductionChanged += Refresh;
        }
        public virtual void Refresh() {
            if (upgradeDisplayIds == null) return;

            // When the building has no upgrades the panels are left as they were and the whole
            // group is hidden.
            if (LinkedUpgrades.HasUpgrades) {
                for (int i = 0; i < upgradeDisplayIds.Count; i++) {
                    upgradeDisplays[upgradeDisplayIds[i]].Refresh();
                }
            }

            upgradesCanvasGroup.Display(LinkedUpgrades.HasUpgrades);
        }

		private void Awake() {
			// Takes a copy of the keys so the loops can index them by position.
			upgradeDisplayIds = new(upgradeDisplays.Keys);
		}
    }
}
