/*
 * Sums production across the configured types, passing the exclusion list to each lookup, and
 * shows the signed total. Unlike the base, it can keep showing a zero value when
 * canDisplayZeroValue is set. It also toggles two extra object groups by whether the total is
 * zero.
 */
namespace Kingdom.Run.Resource.Display.ResourceDisplays {
	using UnityEngine;
	using UnityEngine.Serialization;

	public class ResourceProductionTypesDisplay : ResourceProductionDisplay {
		#region Inspector Fields

		[SerializeField] private bool canDisplayZeroValue = true;
		[SerializeField] private ResourceProduction.ResourceProductionType[] productionTypes;
		[SerializeField] private ResourceProduction.ResourceProductionType[] productionTypesToExclude;
		/// <summary>
		/// Active only while the summed production is non-zero.
		/// </summary>
		[SerializeField, Tooltip("If the condition is true, they'll be displayed, if not, they'll be hidden"), FormerlySerializedAs("objectsToDisplayIfValuePositive")] private GameObject[] objectsToDisplayIfValueNotZero;
		/// <summary>
		/// Active only while the summed production is zero.
		/// </summary>
		[SerializeField, Tooltip("If the condition si true, they'll be displayed, if not, they'll be hidden"), FormerlySerializedAs("objectsToDisplayIfValueNegative")]
		private GameObject[] objectsToDisplayIfValueZero;

		#endregion

		#region Properties

		public override bool IsDisplayed => this.LinkedResource != null && (this.GetProductionValue != 0 || this.canDisplayZeroValue);

		protected override int GetProductionValue {
			get {
				if ( this.LinkedResource == null ) return 0;
				var totalProduction = 0;
				// Example: two types producing 2 and -5 give -3, with the exclusions applied
				// inside each lookup.
				for ( var i = 0; i < this.productionTypes.Length; i++ )
					totalProduction += this.LinkedResource.ResourceProduction.Productions.GetTypeProduction(this.productionTypes[i], this.productionTypesToExclude);

				return totalProduction;
			}
		}

		#endregion

		#region Fields

		/// <summary>
		/// Only used as the loop counter, shared by both toggle loops.
		/// </summary>
		private int gameObjectIndex;

		#endregion

		#region Public Methods

		public override void RefreshOnProductionChanged() {
			if ( !this.CheckCanRefreshOrDirty() ) return;

			var production = this.GetProductionValue;
			var isPositive = production > 0;

			// Only a zero that may not be shown hides the objects and returns, leaving the label
			// unchanged.
			if ( production == 0 && !this.canDisplayZeroValue ) {
				foreach ( var gameObjectToHide in this.ObjectsToHide )
					gameObjectToHide.SetActive(false);

				if(!this.canDisplayZeroValue) return;
			}

			foreach ( var gameObjectToHide in this.ObjectsToHide )
				if ( !gameObjectToHide.activeSelf ) gameObjectToHide.SetActive(true);

			if ( this.objectsToDisplayIfValueNotZero.Length > 0  ) {
				for ( this.gameObjectIndex = 0; this.gameObjectIndex < this.objectsToDisplayIfValueNotZero.Length; this.gameObjectIndex++ ) {
					// SetActive is only called when the current state differs from the wanted one.
					if ( this.objectsToDisplayIfValueNotZero[this.gameObjectIndex].activeSelf != ( production != 0 ) )
						this.objectsToDisplayIfValueNotZero[this.gameObjectIndex].SetActive(production != 0);
				}
			}

			if ( this.objectsToDisplayIfValueZero.Length > 0 ) {
				for ( this.gameObjectIndex = 0; this.gameObjectIndex < this.objectsToDisplayIfValueZero.Length; this.gameObjectIndex++ ) {
					if ( this.objectsToDisplayIfValueZero[this.gameObjectIndex].activeSelf != ( production == 0 ) )
						this.objectsToDisplayIfValueZero[this.gameObjectIndex].SetActive(production == 0);
				}
			}

			// Examples: 0 gives "Normal" when zero may be shown; 5 gives "+5" Positive and -1
			// gives "-1" Negative.
			if( !canDisplayZeroValue ) {
				this.ValueLabel.UpdateAll($"{(isPositive ? "+" : string.Empty)}" +
				                          $"{production}"
					, isPositive ? "Positive" : "Negative");
			}else {
				this.ValueLabel.UpdateAll($"{(isPositive ? "+" : string.Empty)}" +
				                          $"{production}"
					, isPositive ? "Positive" : production == 0 ? "Normal" : "Negative");
			}


			this.LogRefresh();
		}

		#endregion
	}
}
