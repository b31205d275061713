/*
 * Focus base for popups that have tabs. It adds a subscription to FocusedPopup's tab-opened event
 * on top of the base focus subscription. Subclasses decide in CheckPopupTabOpened whether the
 * opened tab meets the extra condition. FocusedPopup must be set inside InitFocusable, because
 * base Init subscribes right after calling it.
 */
using Kingdom.Application.Generic.Popup;
using UnityEngine;

namespace Kingdom.Run.Tutorial.SequenceFocus
{
	public abstract class TutorialPopupWithTabsFocus : TutorialSequenceFocus
	{
		[SerializeField, Tooltip("$" + nameof(SelectedTabIndexTooltipText))]
		int selectedTabIndex;

		public abstract string SelectedTabIndexTooltipText { get; }

		public int SelectedTabIndex => this.selectedTabIndex;

		public Popup FocusedPopup { get; protected set; }

		protected abstract void CheckPopupTabOpened(Popup popupRef, int tabIndex);

		public override void SubscribeEvents()
		{
			base.SubscribeEvents();
			if (this.FocusedPopup != null)
			{
				this.FocusedPopup.OnPopupTabOpened += this.CheckPopupTabOpened;
			}
		}
		/// <summary>
		/// The same handler is removed here so that Init's unsubscribe-then-subscribe leaves a
		/// single tab handler on the popup.
		/// </summary>
		public override void UnSubscribeEvents()
		{
			base.UnSubscribeEvents();
			if (this.FocusedPopup != null)
			{
				this.FocusedPopup.OnPopupTabOpened -= this.CheckPopupTabOpened;
			}
		}
	}
}
