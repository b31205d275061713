/*
 * Drives a button that raises the max stock of one resource, the one whose id matches RefResource,
 * while it is linked to a second resource that pays the cost. Value and change events on that cost
 * resource check whether the cost is payable again; the result enables the button and colors the
 * price text. Start needs the TownManager singleton: it links the cost resource, then looks up the
 * resource to increase, then refreshes. A click goes through IncreaseMaxStock, which updates the
 * button and text again and plays the upgrade animation.
 */
namespace Kingdom.Run.Resource.Display.ResourceDisplays {
	using TPLib;
	using UnityEngine;
	using UnityEngine.UI;
	using Kingdom.Run.Misc;
	using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
	using Run.Town;

	public class ResourceIncreaseStockButton : ResourceDisplay,
		IResourceValueChangedListener, IResourceChangedListener {
		public static class Constants {
			public const string UpgradeAnimation = "Animation AtticUpgrade";
		}

		#region Inspector Fields

		[SerializeField] private Button button;
		[SerializeField] private ColoredTextMeshProUGUI valueText;
		[SerializeField] private Animator goUpgradeAnimator;

		#endregion

		/// <summary>
		/// The resource whose max stock is raised, unlike LinkedResource, which is the resource
		/// paying the cost. It stays null until Start, and every handler does nothing while it is
		/// null.
		/// </summary>
		private Resource LinkedResourceToIncrease { get; set; }

		#region Public Methods

		/// <summary>
		/// Resolves the owner's resource by the cost resource's id rather than by RefResource's own
		/// id. A null owner passes null to the switch.
		/// </summary>
		public override void ChangeLinkedResource(ResourcesOwner newResourceOwner) {
			if ( this.RefResource == null || this.RefResource.ResourceIncreaseStockCost.Resource == null ) {
				Debug.LogError("The ResourceDisplay should have a refResource if you try to set it with a ResourcesOwner.");
				return;
			}

			var resource = newResourceOwner?.GetResourceById(this.RefResource.ResourceIncreaseStockCost.Resource.Id);

			this.TrySwitchLinkedResource(resource);
		}

		public void IncreaseMaxStock() {
			if ( this.LinkedResourceToIncrease != null ) {
				// Afterwards, payability is checked against the updated cost.
				this.LinkedResourceToIncrease.IncreaseMaxStock(true);
				// Set directly, without CheckCanRefreshOrDirty, so the button state changes even
				// while refreshes are blocked.
				this.button.interactable = this.LinkedResourceToIncrease.ResourceIncreaseStockCost.IsPayable();
				this.RefreshOnResourceChanged();
				this.LaunchUpgradeAnimation();
			}
		}

		#endregion

		#region ResourceDisplay

		public void RefreshOnResourceValueChanged(int value) {
			if ( this.LinkedResourceToIncrease != null ) {
				// The int argument is not read; payability comes from the cost object.
				if ( !this.CheckCanRefreshOrDirty() ) return;

				this.button.interactable = this.LinkedResourceToIncrease.ResourceIncreaseStockCost.IsPayable();
				this.RefreshOnResourceChanged();
				this.LogRefresh();
			}
		}

		public void RefreshOnResourceChanged() {
			if ( this.LinkedResourceToIncrease != null ) {
				if ( !this.CheckCanRefreshOrDirty() ) return;

				// Example: a payable cost gives the "Normal" color and an unpayable one gives
				// "Negative".
				this.valueText.UpdateColor(this.LinkedResourceToIncrease.ResourceIncreaseStockCost.IsPayable() ?
						"Normal" : "Negative");

				// Example: price 30 and linked id "Wood" give "30 <sprite name=\"Wood\">"; the
				// sprite is that of the linked cost resource.
				this.valueText.UpdateText($"{this.LinkedResourceToIncrease.ResourceIncreaseStockCost.GetPriceValue()}" +
				                          $" {$"<sprite name=\"{this.LinkedResource.Id}\">"}");

				this.LogRefresh();
			}
		}

		#endregion

		#region Protected Methods

		protected override void RegisterEvents(Resource newResource) {
			base.RegisterEvents(newResource);
			newResource.OnValueChanged += this.RefreshOnResourceValueChanged;
			newResource.OnResourceChanged += this.RefreshOnResourceChanged;
		}

		/// <summary>
		/// Does not call base.Start, and does nothing when no cost resource is configured.
		/// </summary>
		protected override void Start() {
			if ( this.RefResource == null || this.RefResource.ResourceIncreaseStockCost.Resource == null ) return;

			this.ChangeLinkedResource(TPSingleton<TownManager>.Instance.ResourcesOwner
			                            .GetResourceById(this.RefResource.ResourceIncreaseStockCost.Resource.Id));

			// Assigned after linking, so the explicit refresh below is what first fills in the
			// button and the text.
			this.LinkedResourceToIncrease =
				TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(this.RefResource.Id);

			// The 0 argument is ignored by the handler.
			this.RefreshOnResourceValueChanged(0);

			// The animator starts inactive, so the first upgrade only activates it.
			this.goUpgradeAnimator.gameObject.SetActive(false);
		}

		protected override void TriggerEventsOnRefresh() {
			base.TriggerEventsOnRefresh();
			if ( !this.CanRefresh ) return;

			this.RefreshOnResourceValueChanged(this.LinkedResource.CurrentValue);
			this.RefreshOnResourceChanged();
		}

		protected override void UnregisterEvents() {
			if ( this.LinkedResource == null ) return;

			this.LinkedResource.OnValueChanged -= this.RefreshOnResourceValueChanged;
			this.LinkedResource.OnResourceChanged -= this.RefreshOnResourceChanged;
		}

		#endregion

		/// <summary>
		/// The first call activates the object; later calls restart the named state at normalized
		/// time 0 on the default layer (-1).
		/// </summary>
		private void LaunchUpgradeAnimation() {
			if( !this.goUpgradeAnimator.gameObject.activeSelf ) this.goUpgradeAnimator.gameObject.SetActive(true);
			else this.goUpgradeAnimator.Play(Constants.UpgradeAnimation, -1, 0f);
		}
	}
}
