/*
 * Sums the TotalPrestigeProduced of the town's noble buildings that match the inspector
 * references, and shows the signed total. Start resolves each reference to the town's building
 * instance by id, and the value getter sums over those instances. canDisplayZeroValue lets
 * IsDisplayed stay true at zero and colors a zero total "Normal" instead of "Negative".
 */
namespace Kingdom.Run.Resource.Display.ResourceDisplays {
	using System.Collections.Generic;
	using Building;
	using UnityEngine;
	using TPLib;
	using TPLib.Log;
	using Run.Town;

	public class ResourceNobleBuildingsTotalPrestigeProductionDisplay : ResourceProductionDisplay {
		[SerializeField] private NobleBuilding[] refNobleBuildings;
		[SerializeField] private bool canDisplayZeroValue = true;

		/// <summary>
		/// Filled once in Start, in the same order as refNobleBuildings.
		/// </summary>
		private List<NobleBuilding> currentNobleBuildings = new List<NobleBuilding>();

		public override bool IsDisplayed => this.LinkedResource != null && (this.GetProductionValue != 0 || this.canDisplayZeroValue);

		protected override void Start() {
			base.Start();

			// Each reference is looked up by id in the TownManager's building owner and cast with
			// `as`.
			for ( var index = 0; index < this.refNobleBuildings.Length; index++ ) {
				var bd = this.refNobleBuildings[index];
				this.currentNobleBuildings.Add(TPSingleton<TownManager>.Instance.BuildingOwner.GetBuildingById(bd.Id) as NobleBuilding);
			}
		}

		protected override int GetProductionValue {
			get {
				// Returns 0 without a linked resource, even when the buildings produce prestige.
				if (this.LinkedResource == null) return 0;
				var totalPrestige = 0;
				for ( var index = 0; index < this.currentNobleBuildings.Count; index++ ) {
					totalPrestige += this.currentNobleBuildings[index].TotalPrestigeProduced;
				}

				return totalPrestige;
			}
		}

		/// <summary>
		/// Skips CheckCanRefreshOrDirty and never toggles ObjectsToHide, unlike the base version.
		/// </summary>
		public override void RefreshOnProductionChanged() {
			var totalPrestige = this.GetProductionValue;
			var isPositive = totalPrestige > 0;

			// Examples: 3 gives "+3" Positive and -2 gives "-2" Negative; 0 gives "0" Negative
			// here but "Normal" in the branch below.
			if ( !canDisplayZeroValue ) {
				this.ValueLabel.UpdateAll($"{(isPositive ? "+" : string.Empty)}" +
				                          $"{totalPrestige}"
					, isPositive ? "Positive" : "Negative");
			}else {
				this.ValueLabel.UpdateAll($"{(isPositive ? "+" : string.Empty)}" +
				                          $"{totalPrestige}"
					, isPositive ? "Positive" : totalPrestige == 0 ? "Normal" : "Negative");
			}

			this.LogRefresh();
		}
	}
}
