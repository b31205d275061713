/*
 * Villager life stages in order, from Baby at 0 to Senior at 4.
 */
namespace Kingdom.Run.Villager.Identity
{
    public enum AgeStepId
    {
        None = -1,

        Baby     = 0,
        Child    = 1,
        Teen     = 2,
        Adult    = 3,
        Senior   = 4
    }
}
