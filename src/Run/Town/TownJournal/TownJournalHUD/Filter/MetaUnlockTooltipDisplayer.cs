/*
 * Shows a generic tooltip over a meta-unlock artwork. The tooltip appears only while the linked
 * artwork display reports that it can be unlocked, and its content is always one fixed key.
 */
using System;

using Kingdom.Application.Generic.Tooltip;
using Kingdom.Application.MetaUnlock;

using UnityEngine;

using TPLib.UI;

namespace Kingdom.Run.Town.TownJournal.TownJournalHUD.Filter
{
    public class MetaUnlockTooltipDisplayer : TooltipBaseDisplayer
    {
        public static class Constants
        {
            public const string TooltipArtwork = "MetaUnlock_TooltipArtwork";
        }

        [SerializeField] MetaUnlockArtworkDisplay metaUnlockArtworkDisplay;

        protected override Type TooltipType => typeof(GenericTooltip);

        #region Methods

        protected override bool CanDisplayTooltip()
        {
            // The serialized artwork display must be assigned, because it alone decides whether
            // the tooltip may appear.
            return metaUnlockArtworkDisplay.CanBeUnlocked();
        }

        protected override void SetTooltipContent(TooltipBase tooltip)
        {
            // The base content setup runs first, then the tooltip is cast to GenericTooltip, which
            // matches TooltipType.
            base.SetTooltipContent(tooltip);

            ((GenericTooltip)tooltip).SetContent(Constants.TooltipArtwork);
        }
        #endregion
    }
}
