/*
 * Cost button for one level of a building upgrade: it shows that level's unlock cost and, when
 * clicked, asks the level to try to unlock itself.
 */
using Framework;
using Kingdom.Run.Building.BuildingUpgrade;
using Kingdom.Run.Resource;
using TPLib;
using UnityEngine;
using Kingdom.Run.Resource.Display;

namespace Kingdom.Run.Building.Display
{
	public class BuildingUpgradeButton : ButtonCostDisplay
	{
		public BuildingLeveledUpgrade LinkedLeveledUpgrade { get; protected set; }

		public virtual void ChangeLeveledUpgrade(BuildingLeveledUpgrade newLeveledUpgrade)
		{
			if (newLeveledUpgrade == LinkedLeveledUpgrade) return;

			// Only the first entry of UnlockCosts is shown; a null level passes null to
			// ChangeCost.
			ChangeCost(newLeveledUpgrade?.UnlockCosts.Costs[0]);
			LinkedLeveledUpgrade = newLeveledUpgrade;
		}

		public void OnUpgradeButtonClick()
		{
			if (LinkedLeveledUpgrade == null) return;

			LinkedLeveledUpgrade.TryUnlock(false);
		}
	}
}
