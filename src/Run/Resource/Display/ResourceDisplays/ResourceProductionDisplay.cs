/*
 * Base for displays that show one signed production number, with subclasses supplying
 * GetProductionValue. Refreshes come from the resource's production-changed event, from assignment
 * after each switch, and from forced refreshes. A value of zero hides objectsToHide and leaves the
 * label untouched; a non-zero value shows them and writes the signed number.
 */
namespace Kingdom.Run.Resource.Display.ResourceDisplays {
	using Misc;
	using UnityEngine;
	using UnityEngine.Serialization;
	using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;

	public abstract class ResourceProductionDisplay : ResourceDisplay,
		IResourceProductionChangedListener, ILinkedResourceAssignListener {
		#region Inspector Fields

		[SerializeField] private ColoredTextMeshProUGUI valueLabel;
		[SerializeField] private GameObject[] objectsToHide;

		#endregion

		#region Properties

		/// <summary>
		/// Computed afresh on each read by subclasses; both IsDisplayed and the refresh read it.
		/// </summary>
		protected abstract int GetProductionValue { get; }

		/// <summary>
		/// Example: a production of 0 gives false; some subclasses override this to allow zero.
		/// </summary>
		public override bool IsDisplayed => this.LinkedResource != null && this.GetProductionValue != 0;

		public GameObject[] ObjectsToHide => this.objectsToHide;
		public ColoredTextMeshProUGUI ValueLabel => this.valueLabel;

		#endregion

		#region Public Methods

		public virtual void RefreshOnProductionChanged() {
			if ( !this.CheckCanRefreshOrDirty() ) return;

			var production = this.GetProductionValue;
			var isPositive = production > 0;

			// The label keeps its previous text, and LogRefresh is skipped on this path.
			if ( production == 0 ) {
				foreach ( var gameObjectToHide in this.objectsToHide )
					gameObjectToHide.SetActive(false);

				return;
			}

			// SetActive is only called on objects that are inactive.
			foreach ( var gameObjectToHide in this.objectsToHide )
				if ( !gameObjectToHide.activeSelf ) gameObjectToHide.SetActive(true);

			// Examples: 4 gives "+4" with "Positive", and -3 gives "-3" with "Negative".
			this.valueLabel.UpdateAll($"{(isPositive ? "+" : string.Empty)}" +
			                          $"{production}"
				, isPositive ? "Positive" : "Negative");

			this.LogRefresh();
		}

		public void RefreshOnAssign() => this.RefreshOnProductionChanged();

		#endregion

		#region ResourceDisplay

		protected override void TriggerEventsOnRefresh() {
			base.TriggerEventsOnRefresh();
			if ( !this.CanRefresh ) return;

			this.RefreshOnProductionChanged();
		}

		/// <summary>
		/// After a switch that leaves a resource, the value is refreshed at once through
		/// RefreshOnAssign.
		/// </summary>
		protected override bool TrySwitchLinkedResource(Resource newResource) {
			var switchValue = base.TrySwitchLinkedResource(newResource);

			// Because we call default methods
			if ( this.LinkedResource != null ) this.RefreshOnAssign();

			return switchValue;
		}

		#endregion

		#region Protected Methods

		protected override void RegisterEvents(Resource newResource) {
			base.RegisterEvents(newResource);
			newResource.OnProductionChanged += this.RefreshOnProductionChanged;
		}

		protected override void UnregisterEvents() {
			// With no linked resource there is nothing to detach.
			if ( this.LinkedResource == null ) return;

			this.LinkedResource.OnProductionChanged -= this.RefreshOnProductionChanged;
		}

		#endregion
	}
}
