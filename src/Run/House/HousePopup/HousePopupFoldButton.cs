/*
 * Gives the historic fold button a tooltip whose text follows the fold state of the historic
 * display. A click toggles the fold, then raises OnRefreshTooltip so the shown word is updated.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Couple.Display;
using System;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.House.HousePopup
{
    public class HousePopupFoldButton : MonoBehaviour, ITooltipSingleWordClient
    {
        public event Action OnRefreshTooltip = () => { };

        public bool CanDisplayTooltip() => true;

        /// <summary>
        /// A folded historic offers to unfold, and an unfolded one offers to fold.
        /// </summary>
        public string GetWord()
        {
            return Localizer.Get(this.coupleHistoricDisplay.IsFolded ? "HousePopup_Historic_Unfold_Tooltip" : "HousePopup_Historic_Fold_Tooltip");
        }
        public void OnFoldClick()
        {
            this.coupleHistoricDisplay.OnHistoricButtonClick();
            this.TriggerOnRefreshTooltip();
        }

        private void Start()
        {
            // Registers this button as the displayer's tooltip client at start.
            this.tooltipDisplayer.SetTooltipClient(this);
        }





        private void TriggerOnRefreshTooltip()
        {
            this.OnRefreshTooltip.Invoke();
        }

        [SerializeField]
        private CoupleHistoricDisplay coupleHistoricDisplay;
        [SerializeField]
        private TPGenericTooltipDisplayer tooltipDisplayer;
    }
}
