/*
 * Shows an image and offers a one-line tooltip only while the linked resource's current value
 * equals its current max stock. The value-changed and max-stock-changed handlers both run the same
 * equality test, so either event can turn the image on or off. RegisterEvents and UnregisterEvents
 * attach and detach those two handlers on the linked resource. A forced refresh replays both
 * handlers from the resource's present values, and each switch of resource registers this
 * component again as a tooltip client.
 */
namespace Kingdom.Run.Resource.Display.ResourceDisplays {
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using TPLib.UI.Tooltips.TooltipClassInterface;
	using Application.Generic.Tooltip.GenericTooltipSystem;
	using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
	using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
	using TPLib.Localization;

	public class ResourceGroupFullStockDisplay : ResourceDisplay,
		IResourceValueChangedListener, IResourceMaxStockChangedListener, ITooltipMinimalisticClient {

		#region Inspector Fields

		[SerializeField] private Image image;

		#endregion

		#region ResourceDisplay

		public void RefreshOnResourceValueChanged(int value) {
			if ( !this.CheckCanRefreshOrDirty() ) return;

			// The pushed value is compared against the resource's current max: for example, value
			// 50 with max 50 shows the image, and value 49 hides it.
			this.image.enabled = value == this.LinkedResource.CurrentMaxStock;
			this.LogRefresh();
		}

		public void RefreshOnMaxStockChanged(int value) {
			if ( !this.CheckCanRefreshOrDirty() ) return;

			// The incoming max is not used; both sides are read from the resource, so the result
			// matches the value handler.
			this.image.enabled = this.LinkedResource.CurrentValue == this.LinkedResource.CurrentMaxStock;
			this.LogRefresh();
		}

		#endregion

		#region Protected Methods

		protected override void RegisterEvents(Resource newResource) {
			base.RegisterEvents(newResource);
			newResource.OnValueChanged += this.RefreshOnResourceValueChanged;
			newResource.OnMaxStockChanged += this.RefreshOnMaxStockChanged;
		}

		protected override void TriggerEventsOnRefresh() {
			base.TriggerEventsOnRefresh();
			// The base refresh may leave CanRefresh false, and then neither handler is replayed.
			if ( !this.CanRefresh ) return;

			this.RefreshOnResourceValueChanged(this.LinkedResource.CurrentValue);
			this.RefreshOnMaxStockChanged(this.LinkedResource.CurrentMaxStock);
		}


		protected override bool TrySwitchLinkedResource(Resource newResource) {
			var switched = base.TrySwitchLinkedResource(newResource);
			// This runs after every switch attempt, whether or not the switch succeeded.
			TpGenericTooltipDisplayer.SetTooltipClient(this, true);
			return switched;
		}

		protected override void UnregisterEvents() {
			// With no linked resource there is nothing to detach; the base UnregisterEvents is not
			// called here.
			if ( this.LinkedResource == null ) return;

			this.LinkedResource.OnValueChanged -= this.RefreshOnResourceValueChanged;
			this.LinkedResource.OnMaxStockChanged -= this.RefreshOnMaxStockChanged;
		}

		#endregion


		#region as ITooltipMinimalisticClient

		public event Action OnRefreshTooltip = () => { };
		/// <summary>
		/// Uses the same equality test as the image, read fresh from the resource.
		/// </summary>
		public bool CanDisplayTooltip() => this.LinkedResource.CurrentValue == this.LinkedResource.CurrentMaxStock;

		public IconString[] GetTooltipLines() {
			// Builds a single text-only line from a localized key, with a null icon.
			var line = new IconString(text: null, icon: null) {
				Text = Localizer.Get("Resource_Tooltip_ResourceMaxStock_Feedback"),
				Icon = null
			};

			return new[] {
				line,
			};
		}

		#endregion

	}

}
