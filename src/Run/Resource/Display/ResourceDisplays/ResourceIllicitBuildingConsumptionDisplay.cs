/*
 * Shows the placeholder "-?" in the negative style while the linked resource has a non-zero
 * illicit building consumption entry. Otherwise it hides the objects and returns early.
 */
namespace Kingdom.Run.Resource.Display.ResourceDisplays {
	using Building;
	using UnityEngine;

	public class ResourceIllicitBuildingConsumptionDisplay : ResourceProductionDisplay {
		#region Properties

		/// <summary>
		/// Fixed at 0, so the base IsDisplayed is false whenever this display is used.
		/// </summary>
		protected override int GetProductionValue => 0;

		public override void RefreshOnProductionChanged() {
			if ( !this.CheckCanRefreshOrDirty() ) return;

			if (this.LinkedResource.ResourceProduction.Productions.ContainsKey(ResourceProduction.ResourceProductionType.IllicitBuildingConsumption) &&
			    this.LinkedResource.ResourceProduction.Productions.GetTypeProduction(ResourceProduction.ResourceProductionType.IllicitBuildingConsumption) != 0) {
				foreach (var gameObjectToHide in this.ObjectsToHide)
					if ( !gameObjectToHide.activeSelf ) gameObjectToHide.SetActive(true);

				this.ValueLabel.UpdateAll("-?", "Negative");
			} else {
				foreach (var gameObjectToHide in this.ObjectsToHide)
					gameObjectToHide.SetActive(false);
				// Returns before LogRefresh, so only the visible path is logged.
				return;
			}

			this.LogRefresh();
		}

		#endregion
	}
}
