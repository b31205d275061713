/*
 * Gives the try-match button a one-line tooltip naming the single villager and the currently
 * proposed meeting profile's villager. The tooltip is shown only when the text formatter,
 * TownManager and DatingSpace all exist. GetTooltipLines rebuilds the one line in a reused array
 * on each call. Start registers the component with its tooltip displayer.
 */
using System;
using Framework;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Application.Localisation;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using UnityEngine;
using TooltipClientInterfaces_IconString = Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.IconString;

namespace Kingdom.Run.Couple.DatingPopup.Meeting
{
    public class DatingPopupTryMatchButton : MonoBehaviour, ITooltipMinimalisticClient
    {
        #region public methods
        public bool CanDisplayTooltip()
        {
            return TextFormattingManager.Exist() && TownManager.Exist() && DatingSpace.Exist();
        }
        
        public TooltipClientInterfaces_IconString[] GetTooltipLines()
        {
            // The localized title is formatted with the single villager first and the current
            // profile's villager second. Overwriting element 0 means the returned array always
            // holds exactly one line.
            iconStrings[0] = new TooltipClientInterfaces_IconString(TextFormattingManager.Instance.Format(Localizer.Get("DatingPopup_TryMatchButton_Title"),
                    DatingSpace.Instance.SingleVillagerSlot.Villager, TownManager.Instance.DatingOwner.MeetingSpace.CurrentProfile.LinkedVillager));

            return iconStrings;
        }
        #endregion

        #region public data types
        /// <summary>
        /// Starts empty so invoking it never meets a null delegate.
        /// </summary>
        public event Action OnRefreshTooltip = () => { };
        #endregion

        #region private attributes
        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer;

        /// <summary>
        /// Allocated once and reused, so callers get the same array instance each time.
        /// </summary>
        private readonly TooltipClientInterfaces_IconString[] iconStrings = new TooltipClientInterfaces_IconString[1];
        #endregion
        
        #region private methods
        #region Unity life cycle
        private void Start()
        {
            tooltipDisplayer.SetTooltipClient(this);
        }
        #endregion
        #endregion
    }
}
