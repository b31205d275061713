// Replacement for the studio's TPLib library (namespace TPLib.UI.Tooltips.TooltipClassInterface): what a tooltip client offers.
using System;

namespace TPLib.UI.Tooltips.TooltipClassInterface
{
    /// <summary>Anything a generic tooltip can show.</summary>
    public interface ITooltipClient
    {
        bool CanDisplayTooltip() => true;
    }

    public interface ITooltipTitleClient : ITooltipClient
    {
        string GetTitleTooltipText();
    }

    /// <summary>A client offering every part of the generic tooltip.</summary>
    public interface ITooltipAllClient : ITooltipClient
    {
    }

    /// <summary>A client that asks the tooltip showing it to refresh.</summary>
    public interface IClientUtilsRemoteEvent
    {
        event Action OnRefreshTooltip;

        void TriggerRefreshTooltip();
    }

    /// <summary>A client told when a tooltip starts and stops showing it.</summary>
    public interface IClientUtilsSetter
    {
        void OnClientSet();

        void OnClientRemove();
    }
}
