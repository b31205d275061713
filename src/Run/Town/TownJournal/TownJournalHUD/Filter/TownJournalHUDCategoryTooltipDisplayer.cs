/*
 * Shows a generic tooltip for a journal category filter. The category is assigned from outside
 * through ChangeCategoryFilter, the tooltip stays hidden while none is assigned, and the
 * category's TextKey becomes the content.
 */
using System;

using Kingdom.Application.Generic.Tooltip;

using UnityEngine;

using TPLib.UI;

namespace Kingdom.Run.Town.TownJournal.TownJournalHUD.Filter
{
    public class TownJournalHUDCategoryTooltipDisplayer : TooltipBaseDisplayer
    {
        public TownJournalFilter Category { get; private set; }
        protected override Type TooltipType => typeof(GenericTooltip);

        #region API
        public void ChangeCategoryFilter(TownJournalFilter newCategory)
        {
            Category = newCategory;
        }

        #endregion

        #region Methods

        protected override bool CanDisplayTooltip()
        {
            // A null category blocks the tooltip, which also keeps SetTooltipContent from reading
            // TextKey on null.
            return Category != null;
        }

        protected override void SetTooltipContent(TooltipBase tooltip)
        {
            base.SetTooltipContent(tooltip);

            ((GenericTooltip)tooltip).SetContent(Category.TextKey);
        }
        #endregion
    }
}
