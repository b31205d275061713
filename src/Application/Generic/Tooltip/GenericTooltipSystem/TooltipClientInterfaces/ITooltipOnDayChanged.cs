/*
 * Contract for tooltip content that is refreshed through an OnDayChanged call.
 */
namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces
{
    public interface ITooltipOnDayChanged
    {
        public void OnDayChanged();
    }
}
