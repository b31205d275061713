/*
 * Supplies tooltip content for a button in the dating popup: a localized title and description,
 * plus an emphasis line only when the meeting space has no matchable villagers in town. Start
 * registers this object with the tooltip displayer if one is assigned.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Villager;
using System;
using Sirenix.Utilities;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup
{
    public class DatingPopupTownButton : MonoBehaviour, ITooltipDescriptionClient, ITooltipEmphasisClient
    {
        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer = default;

        public bool CanDisplayTooltip()
        {
            return true;
        }

        public event Action OnRefreshTooltip = () => { };

        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            return Localizer.Get("DatingPopup_LakeburgButton_Description");
        }

        public string GetTitleTooltipText()
        {
            return Localizer.Get("DatingPopup_LakeburgButton_Title");
        }

        public string GetEmphasisTooltipText()
        {
            // IsNullOrEmpty covers both a null collection and an empty one; otherwise an empty
            // string is returned, giving no emphasis text.
            if (MeetingSpace.Instance.MatchableVillagersInTown.IsNullOrEmpty())
            {
                return Localizer.Get("DatingPopup_LakeburgButton_Emphasis");
            }
            return string.Empty;
        }

        public ScaledSprite GetEmphasisTooltipIcon()
        {
            return null;
        }

        private void Start()
        {
            tooltipDisplayer?.SetTooltipClient(this);
        }
    }
}
