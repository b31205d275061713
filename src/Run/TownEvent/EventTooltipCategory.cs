/*
 * Tooltip categories for town events, with None at -1.
 */
namespace Kingdom.Run.TownEvent
{
    public enum EventTooltipCategory
    {
        None    = -1,
        General = 0,
        Social  = 1,
        Couple  = 2
    }
}
