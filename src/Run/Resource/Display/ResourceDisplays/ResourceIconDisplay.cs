/*
 * Sets an icon's sprite from the linked resource's id and switches its material between a produced
 * look and a not-produced look. The sprite is set after each resource switch. The material is
 * updated from two resource events, the produced flag changing and the production changing, and a
 * forced refresh replays both. The adaptOnProducedChanged flag decides whether the produced-flag
 * event takes part at all.
 */
namespace Kingdom.Run.Resource.Display.ResourceDisplays {
	using UnityEngine;
	using TPLib;
	using TPLib.Localization;
	using UnityEngine.UI;
	using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;

	public class ResourceIconDisplay : ResourceDisplay,
		ILinkedResourceAssignListener, IResourceProducedListener, IResourceProductionChangedListener {
		#region Inspector Fields

		/// <summary>
		/// When false, RefreshOnProducedChanged does nothing, and only RefreshOnProductionChanged
		/// updates the material.
		/// </summary>
		[SerializeField] private bool adaptOnProducedChanged;
		[SerializeField] private Material notProducedMaterial;
		[SerializeField] private Material producedMaterial;
		[SerializeField] private Image resourceIcon;

		[SerializeField] private DataSpriteDictionary resourceSprites;

		#endregion

		#region Public Methods

		/// <summary>
		/// Only called after a switch that leaves a non-null resource, so LinkedResource is set
		/// here.
		/// </summary>
		public void RefreshOnAssign() => this.resourceIcon.sprite = this.resourceSprites.GetSpriteById(this.LinkedResource.Id);

		public void RefreshOnProducedChanged(bool produced) {
			if ( this.adaptOnProducedChanged ) {
				if ( !this.CheckCanRefreshOrDirty() ) return;

				// `|` binds tighter than `?:`, so the produced material is chosen when the
				// resource has production or the pushed flag is true; both sides are evaluated.
				this.resourceIcon.material = this.LinkedResource.ResourceProduction.HasProduction() |
				                             produced ? this.producedMaterial :
					                             this.notProducedMaterial;

				this.LogRefresh();
			}
		}

		public void RefreshOnProductionChanged() {
			// Null checks run before the refresh check, so a missing icon, resource or production
			// object skips the refresh silently.
			if ( this.resourceIcon == null || this.LinkedResource == null ||
			     this.LinkedResource.ResourceProduction == null) return;

			if ( !this.CheckCanRefreshOrDirty() ) return;

			// Reads IsProduced from the resource rather than a pushed flag, so it gives the same
			// result as the other handler when the two agree.
			this.resourceIcon.material = this.LinkedResource.ResourceProduction.HasProduction() ||
			                             this.LinkedResource.IsProduced ?
				this.producedMaterial :
				this.notProducedMaterial;

			this.LogRefresh();
		}

		#endregion

		#region Protected Methods

		protected override void RegisterEvents(Resource newResource) {
			base.RegisterEvents(newResource);

			newResource.OnProducedChanged += this.RefreshOnProducedChanged;
			newResource.OnProductionChanged += this.RefreshOnProductionChanged;
		}

		protected override void TriggerEventsOnRefresh() {
			base.TriggerEventsOnRefresh();
			if ( !this.CanRefresh ) return;

			this.RefreshOnProducedChanged(this.LinkedResource.IsProduced);
			this.RefreshOnProductionChanged();
		}

		/// <summary>
		/// The sprite is updated here, not through an event, so it follows every switch; it is
		/// skipped when the switch leaves no resource.
		/// </summary>
		protected override bool TrySwitchLinkedResource(Resource newResource) {
			var switchResult = base.TrySwitchLinkedResource(newResource);

			//Because we call default methods
			if ( this.LinkedResource != null) this.RefreshOnAssign();

			return switchResult;
		}

		protected override void UnregisterEvents() {
			// With no linked resource there is nothing to detach.
			if ( this.LinkedResource == null ) return;

			this.LinkedResource.OnProducedChanged -= this.RefreshOnProducedChanged;
			this.LinkedResource.OnProductionChanged -= this.RefreshOnProductionChanged;
		}

		#endregion
	}
}
