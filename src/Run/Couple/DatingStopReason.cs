/*
 * Reasons a date between villagers can stop: a player action, a wedding, an exile, a date level
 * below zero, an event, or a failed or aborted date.
 */
namespace Kingdom.Run.Couple
{
    public enum DatingStopReason
    {
        PlayerClickingOnStop   = 0,
        PlayerRefusingWedding  = 1,
        VillagersWeddingSuccess = 2,
        
        VillagerExiled         = 3,
        DateLevelBelow0        = 4,

        AnEvent                = 5,

        DateFailed             = 6,
        DateAborted            = 7
    }
}
