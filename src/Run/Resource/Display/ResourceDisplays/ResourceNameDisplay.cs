/*
 * Writes the localized name of the linked resource into a label after each switch and on each text
 * refresh. It subscribes to no resource events of its own.
 */
namespace Kingdom.Run.Resource.Display.ResourceDisplays {
	using TMPro;
	using UnityEngine;
	using TPLib.Localization;
	using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;

	public class ResourceNameDisplay : ResourceDisplay,
		ILinkedResourceAssignListener {
		#region Inspector Fields

		[SerializeField] private TextMeshProUGUI label;

		#endregion

		#region Public Methods

		public void RefreshOnAssign() {
			if ( this.LinkedResource != null)  this.label.text = Localizer.Get(this.LinkedResource.NameLocaKey);
		}

		#endregion

		#region ResourceDisplay

		/// <summary>
		/// Skips CheckCanRefreshOrDirty and logs even when no resource is linked and the label is
		/// left as it was.
		/// </summary>
		protected override void RefreshText() {
			base.RefreshText();
			this.RefreshOnAssign();
			this.LogRefresh();
		}

		protected override bool TrySwitchLinkedResource(Resource newResource) {
			var switchValue = base.TrySwitchLinkedResource(newResource);

			//Because we call default methods
			if ( this.LinkedResource != null )  this.RefreshOnAssign();

			return switchValue;
		}

		/// <summary>
		/// Nothing is attached here, so nothing is detached, and the base version is not called.
		/// </summary>
		protected override void UnregisterEvents() { }

		#endregion
	}
}
