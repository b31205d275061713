/*
 * Combined event target: values 0 to 4 match ActorId, values 5 to 9 match CoupleId, and Social is
 * 10.
 */
namespace Kingdom.Run.TownEvent
{
    public enum TargetId
    {
        None = -1,
        
        ActorA = 0,
        ActorB = 1,
        ActorC = 2,
        ActorD = 3,
        ActorE = 4,

        CoupleA = 5,
        CoupleB = 6,
        CoupleC = 7,
        CoupleD = 8,
        CoupleE = 9,

        Social = 10
    }
}
