/*
 * Tooltip for a next or previous profile button, naming the villager the button would bring up;
 * isPreviousButton picks the direction passed to GetNextProfile. It is registered with the
 * displayer in Start and asks for a refresh whenever the meeting space dismisses a profile.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Application.Localisation;
using System;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup.Meeting
{
    public class DatingPopupChangeVillagerButton : MonoBehaviour, ITooltipMinimalisticClient
    {
        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer = default;
        [SerializeField] private bool isPreviousButton = default;

        /// <summary>
        /// One reusable array; each GetTooltipLines call replaces its single entry instead of
        /// allocating a new array.
        /// </summary>
        private readonly IconString[] iconStrings = new IconString[1];
        public event Action OnRefreshTooltip = () => { };

        public bool CanDisplayTooltip()
        {
            // The tooltip is not shown with one or no datable villagers, nor when the formatting
            // manager or meeting space is missing.
            return TPSingleton<TextFormattingManager>.Exist() && MeetingSpace.Exist() && MeetingSpace.Instance.DatableVillagersNb > 1;
        }

        public IconString[] GetTooltipLines()
        {
            iconStrings[0] = new IconString(TPSingleton<TextFormattingManager>.Instance.Format(
                                                Localizer.Get("DatingPopup_ChangeVillagerButton_Title"),
                                                new[] { MeetingSpace.Instance.GetNextProfile(isPreviousButton).LinkedVillager }
                                            ));
            return iconStrings;
        }

        private void Start()
        {
            tooltipDisplayer.SetTooltipClient(this);
            MeetingSpace.Instance.OnDismissedProfile += TriggerOnRefreshTooltip;
        }

        private void OnDestroy()
        {
            if (MeetingSpace.Exist())
            {
                MeetingSpace.Instance.OnDismissedProfile -= TriggerOnRefreshTooltip;
            }
        }

        private void TriggerOnRefreshTooltip()
        {
            OnRefreshTooltip();
        }
    }
}
