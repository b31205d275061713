/*
 * Castle building popup that decides when it may open or close and drives its single content page.
 * Open points a work-ability ordering at the castle and runs the base open. It then shows the
 * page, applies the heir filter layout when the page allows it, cycles the tab canvases and
 * refreshes localized fonts. Close hides the page after the base close, and Refresh redraws the
 * title from the castle before the page.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using Kingdom.Application.Generic.Sound;
using Kingdom.Run.Building.BuildingPopup;
using Kingdom.Run.Misc;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.FilterBar.Order;
using TPLib.Localization.Fonts;
using UnityEngine;

namespace Kingdom.Run.Building.Castle.CastlePopup
{
    public class CastlePopup : Popup
    {
        #region Editor fields
        [SerializeField] private BuildingPopupTitle buildingPopupTitle;
        [SerializeField] private CastlePopupPage1 castlePopupPage1;
        [SerializeField] private Canvas[] titleTabsCanvas;
        [SerializeField] GameObject overlay;
        [SerializeField] private SimpleFontLocalizedParent simpleFontLocalizedParent;

        #endregion


        #region Popup overrides
        /// <summary>
        /// Besides the base rule, opening is refused while the construction, event, victory or
        /// dating popup is open.
        /// </summary>
        public override bool CanOpenPopup() => base.CanOpenPopup() && !UILinker.Instance.ConstructionPopup.CurrentOpened &&
                                               !UILinker.Instance.EventPopup.CurrentOpened && !UILinker.Instance.VictoryPopup.CurrentOpened &&
                                               !UILinker.Instance.DatingPopup.CurrentOpened;

        /// <summary>
        /// Closing is blocked while the page's crowning animation plays, so the page cannot be
        /// hidden partway through it.
        /// </summary>
        public override bool CanClosePopup() => base.CanClosePopup() && !castlePopupPage1.CrowningAnimationIsPlaying;

        public override void Close()
        {
            if (!CanClosePopup())
                return;

            base.Close();
            castlePopupPage1.Hide();
        }

        public override void Open()
        {
            if (!CanOpenPopup())
                return;

            // Only a WorkAbilityOrdering is retargeted, to the castle, and this happens before
            // base.Open runs; other ordering types are left untouched.
            if (PopupOrdering != null)
            {
                if (PopupOrdering is WorkAbilityOrdering workAbilityOrdering)
                    workAbilityOrdering.Building = TownManager.Instance.BuildingOwner.Castle;
            }

            base.Open();

            castlePopupPage1.Show();

            CheckCustomFilterLayout();

            if (titleTabsCanvas != null && titleTabsCanvas.Length > 0)
            {
                // Turning each canvas off and back on puts it through Unity's disable and enable
                // handling on every open.
                for (int i = 0; i < titleTabsCanvas.Length; i++)
                {
                    titleTabsCanvas[i].enabled = false;
                    titleTabsCanvas[i].enabled = true;
                }

            }

            simpleFontLocalizedParent?.RefreshChildren();
        }

        public override void Refresh()
        {
            buildingPopupTitle.Refresh(TownManager.Instance.BuildingOwner.Castle);
            castlePopupPage1.Refresh();
        }

        public void DisplayLayout(bool visible)
        {
            overlay.SetActive(visible);
        }

        #endregion
        #region Private Methods
        
        private void CheckCustomFilterLayout()
        {
            if (castlePopupPage1.CanApplyHeirFilterLayout)
                castlePopupPage1.ApplyHeirFilterLayout();
        }
        #endregion
    }
}
