/*
 * Focus on the villager character sheet popup taken from UILinker, optionally limited to one tab.
 * InitFocusable sets the extra condition to false, so the popup counts as unfocused until a
 * tab-opened event on that same popup matches SelectedTabIndex. A negative index accepts any tab.
 * Each tab event from any VillagerPopup clears the condition, sets it again only on a match, and
 * then re-checks focus.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using Kingdom.Run.Villager.VillagerPopup;
using System.Text;
using TPLib;

namespace Kingdom.Run.Tutorial.SequenceFocus
{
	public class TutorialVillagerPopupFocus : TutorialPopupWithTabsFocus
	{
		public override string FocusInfoText
		{
			get
			{
				StringBuilder sb = new StringBuilder($"<b>Character sheet</b> popup opened");
				// Indexes outside the three known tabs, such as -1, add no tab text.
				switch ((AllVillagerPopupTab)this.SelectedTabIndex)
				{
					case AllVillagerPopupTab.Life: sb.Append(" in <b>life</b> tab"); break;
					case AllVillagerPopupTab.SocialRelations: sb.Append(" in <b>social relations</b> tab"); break;
					case AllVillagerPopupTab.Legacy: sb.Append(" in <b>legacy</b> tab"); break;
				}

				return sb.ToString();
			}
		}

		public override string SelectedTabIndexTooltipText => $"0 -> Life Tab, 1 -> social relations, 2 -> legacy";

		protected override void CheckPopupTabOpened(Popup popupRef, int tabIndex)
		{
			VillagerPopup villagerPopup = popupRef as VillagerPopup;
			if (villagerPopup == null)
			{
				return;
			}

			// Example: with SelectedTabIndex 1, opening tab 0 gives false and tab 1 gives true,
			// while any tab on a different VillagerPopup instance gives false.
			this.AdditionalConditionFulfilled = false;

			if (this.FocusedPopup == villagerPopup)
			{
				if (this.SelectedTabIndex == tabIndex || this.SelectedTabIndex < 0)
				{
					this.AdditionalConditionFulfilled = true;
				}
			}

			this.CheckFocusChanged();
		}
		protected override void InitFocusable()
		{
			this.FocusedPopup = TPSingleton<UILinker>.Exist() ? TPSingleton<UILinker>.Instance.VillagerPopup : null;
			base.Focusable = this.FocusedPopup;

			// This runs after base Init has set the condition to true, so the initial focus is
			// false even if the popup is already open.
			this.AdditionalConditionFulfilled = false;
		}
	}
}
