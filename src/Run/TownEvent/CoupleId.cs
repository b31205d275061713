/*
 * Couple slots numbered 5 to 9, matching the couple values in TargetId.
 */
namespace Kingdom.Run.TownEvent
{
    public enum CoupleId
    {
        None    = -1,

        CoupleA = 5,
        CoupleB = 6,
        CoupleC = 7,
        CoupleD = 8,
        CoupleE = 9
    }
}
