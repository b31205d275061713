/*
 * Unity UI toggle used by the filter bar. On Start it routes every isOn change to ChangeFilter,
 * which raises OnTurnOnOff for the owning filter and then OnRefreshTooltip. It also registers
 * itself as the tooltip client, whose word reflects the current on or off state.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using System;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.FilterBar.Toggle
{
    public abstract class FilterToggle : UnityEngine.UI.Toggle, ITooltipSingleWordClient
    {
        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer;
        [SerializeField] private string formattedIsOnLocaKey;
        [SerializeField] private string formattedIsOffLocaKey;

        public TPGenericTooltipDisplayer TooltipDisplayer => tooltipDisplayer;

        public event Action<bool> OnTurnOnOff = (a) => { };
        public event Action OnRefreshTooltip = () => { };

        public virtual void ChangeFilter(bool enable)
        {
            OnTurnOnOff.Invoke(enable);
            OnRefreshTooltip?.Invoke();
        }

        protected override void Start()
        {
            // Setting isOn from code, as the filters do, also reaches ChangeFilter whenever the
            // value actually changes.
            onValueChanged.AddListener(ChangeFilter);
            tooltipDisplayer?.SetTooltipClient(this, true);
        }

        public virtual bool CanDisplayTooltip()
        {
            return true;
        }

        public virtual string GetWord()
        {
            // The on or off key is a format string that receives the localized filter name.
            return Localizer.Format(isOn ? formattedIsOnLocaKey : formattedIsOffLocaKey, GetLocalizedFilterName());
        }

        public abstract string GetLocalizedFilterName();
    }
}
