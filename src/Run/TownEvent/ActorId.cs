/*
 * Actor slots for an event, numbered 0 to 4 for A to E, with None at -1.
 */
namespace Kingdom.Run.TownEvent
{
    public enum ActorId
    {
        None  = -1,

        ActorA = 0,
        ActorB = 1,
        ActorC = 2,
        ActorD = 3,
        ActorE = 4
    }
}
