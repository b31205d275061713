/*
 * Builds a single rich-text line for the linked resource: its sprite, its localized name, and its
 * signed total production, colored through a color dictionary. Production changes, assignment and
 * forced refreshes all end in RefreshText, which carries its own refresh and null guards.
 */
namespace Kingdom.Run.Resource.Display.ResourceDisplays {
	using JetBrains.Annotations;
	using TMPro;
	using UnityEngine;
	using TPLib;
	using TPLib.Localization;
	using System.Text;
	using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;

	public class ResourceNamedTotalProductionDisplay : ResourceDisplay,
		IResourceProductionChangedListener, ILinkedResourceAssignListener {
		#region Inspector Fields

		[SerializeField] private TextMeshProUGUI label;
		[SerializeField] private DataColorDictionary colorDictionary;

		#endregion

		#region Public Methods

		public void RefreshOnProductionChanged() {
			if ( !this.CheckCanRefreshOrDirty() ) return;

			this.RefreshText();
		}

		/// <summary>
		/// Goes straight to RefreshText, which carries its own refresh guard.
		/// </summary>
		public void RefreshOnAssign() => this.RefreshText();

		#endregion

		#region ResourceDisplay

		protected override void RefreshText() {
			// When reached from RefreshOnProductionChanged, this is the second check of the same
			// guard.
			if ( !this.CheckCanRefreshOrDirty() ) return;
			if ( this.LinkedResource == null ) return;

			// The total is 0 when the resource is neither produced nor has any production.
			var totalProduction = this.LinkedResource.IsProduced || this.LinkedResource.ResourceProduction.HasProduction() ?
				this.LinkedResource.ResourceProduction.GetTotalProduction() :
				0;

			string colorKey;
			// Resources with stock are colored by the name of their production status; others are
			// colored by sign, where a total of 0 counts as "Negative".
			if (this.LinkedResource.HasStock) colorKey = this.LinkedResource.GetProductionStatus().ToString();
			else colorKey = totalProduction > 0 ? "Positive" : "Negative";

			// From here the variable holds the hex code, not the key.
			colorKey = this.colorDictionary.GetColorHexCodeById(colorKey);

			// Example: total 5 gives "<sprite name=\"Id\">Name
			// <style=\"Number\"><color=#hex>+5</color></style>"; a negative total prints its own
			// minus sign.
			var sb = new StringBuilder($"<sprite name=\"{this.LinkedResource.Id}\">");

			sb.Append(Localizer.Get(this.LinkedResource.NameLocaKey));
			sb.Append(" <style=\"Number\">");
			sb.Append($"<color=#{colorKey}>");
			sb.Append(totalProduction > 0 ? "+" : string.Empty);
			sb.Append(totalProduction);
			sb.Append("</color>");
			sb.Append("</style>");

			this.label.text = sb.ToString();

			this.LogRefresh();
		}

		protected override void TriggerEventsOnRefresh() {
			base.TriggerEventsOnRefresh();
			if ( !this.CanRefresh ) return;

			this.RefreshOnProductionChanged();
		}

		#endregion

		#region Protected Methods

		protected override void RegisterEvents(Resource newResource) {
			base.RegisterEvents(newResource);
			newResource.OnProductionChanged += this.RefreshOnProductionChanged;
		}

		protected override void UnregisterEvents() {
			if ( this.LinkedResource == null ) return;

			this.LinkedResource.OnProductionChanged -= this.RefreshOnProductionChanged;
		}

		#endregion
	}
}
