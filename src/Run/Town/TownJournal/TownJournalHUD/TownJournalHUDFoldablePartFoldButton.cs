/*
 * Registers the fold button as the client of its own tooltip displayer when the button starts. The
 * button's tooltip is always allowed and shows one fixed localized text.
 */
using System;

using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;

using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;

using UnityEngine;

namespace Kingdom.Run.Town.TownJournal.TownJournalHUD
{
    public class TownJournalHUDFoldablePartFoldButton : MonoBehaviour, ITooltipSingleWordClient
    {
        [SerializeField] TPGenericTooltipDisplayer tooltipDisplayer;

        // Const

        #region Constants

        public static class Constants
        {
            public const string HideJournal = "TownJournal_HideJournal";
        }

        #endregion Constants

        protected void Start()
        {
            // Registration waits until Start so the serialized displayer is ready; it must be
            // assigned or this call fails.
            tooltipDisplayer.SetTooltipClient(this, true);
        }

        #region Tooltip

        public event Action OnRefreshTooltip = () => { };
        public bool CanDisplayTooltip()
        {
            return true;
        }
        public string GetWord()
        {
            return Localizer.Get(Constants.HideJournal);
        }

        #endregion Tooltip
    }
}
