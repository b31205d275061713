/*
 * Switches pages of the building popup and applies the villager filter layout of the new page.
 * Page changes are ignored while the popup is closed.
 */
using UnityEngine;

using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using Kingdom.Run.Villager.FilterBar;
using TPLib;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class BuildingPopupPagesHandler : PopupPagesHandler
    {
        [SerializeField]
        private FilterListLayout[] pagesFilters;
        [SerializeField]
        private BuildingPopup popupRef;

        protected override bool CanChangePage => UILinker.Instance.BuildingPopup.CurrentOpened;

        public override void ChangePage(int newPageIndex, bool ignoreCanChangePage = false)
        {
            if (popupRef.IsOpened == false)
                return;

            base.ChangePage(newPageIndex);

            // Pages without a filter entry are still switched, but get no layout, ordering,
            // second-page refresh or tab-opened event.
            if (newPageIndex < pagesFilters.Length && pagesFilters[newPageIndex] != null) {
                pagesFilters[newPageIndex].ApplyLayout(false);
                popupRef.ApplyOrdering();

                // Index 1 is the second page, which is refreshed with the popup's current building
                // when it opens.
                if (newPageIndex == 1)
                {
                    UILinker.Instance.BuildingPopup.Page2.Refresh(
                                UILinker.Instance.BuildingPopup.LinkedBuilding);
                }

                popupRef.TriggerOnPopupTabOpened(popupRef, newPageIndex);
            } 
        }
    }
}
