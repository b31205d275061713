/*
 * Shows the price of raising the linked resource's max stock, followed by a sprite tag of the
 * resource that pays it. The text is rebuilt on each change event of the linked resource and on a
 * forced refresh. Subscription and unsubscription are paired on the same resource.
 */
namespace Kingdom.Run.Resource.Display.ResourceDisplays {
	using UnityEngine;
	using TMPro;
	using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;

	public class ResourceIncreaseStockPriceDisplay : ResourceDisplay, IResourceChangedListener {
		#region Inspector Fields

		[SerializeField] private TextMeshProUGUI valueText;

		#endregion

		#region Public Methods

		public void RefreshOnResourceChanged() {
			if ( !this.CheckCanRefreshOrDirty() ) return;

			// Example: price 30 with cost resource id "Wood" gives "30 <sprite name=\"Wood\">";
			// the tag uses the cost resource's id, not the linked one's.
			this.valueText.text = $"{this.LinkedResource.ResourceIncreaseStockCost.GetPriceValue()}" +
			           $" {$"<sprite name=\"{this.LinkedResource.ResourceIncreaseStockCost.Resource.Id}\">"}";

			this.LogRefresh();
		}

		#endregion

		#region Protected Methods

		protected override void RegisterEvents(Resource newResource) {
			base.RegisterEvents(newResource);
			newResource.OnResourceChanged += this.RefreshOnResourceChanged;
		}

		protected override void TriggerEventsOnRefresh() {
			base.TriggerEventsOnRefresh();
			if ( !this.CanRefresh ) return;

			this.RefreshOnResourceChanged();
		}

		protected override void UnregisterEvents() {
			// With no linked resource there is nothing to detach.
			if ( this.LinkedResource == null ) return;

			this.LinkedResource.OnResourceChanged -= this.RefreshOnResourceChanged;
		}

		#endregion


	}
}
