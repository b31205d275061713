/*
 * Plain options read by ConfirmationPopup; by default a cancel button is shown and any toggle
 * starts on and is reported on cancel.
 */
using JetBrains.Annotations;

namespace Kingdom.Application.Generic.Popup
{
	public class ConfirmationPopupSettings
	{
		public bool HasCancelButton { get; set; } = true;
		public bool HasToggle { get; set; }
		public bool HasTitleIcon { get; set; }
		public bool HasWarning { get; set; }
		public string TitleIconId { get; set; }
		public bool ToggleStartingValue { get; set; } = true;
		public bool TriggerToggleOnCancel { get; set; } = true;
	}
}
