/*
 * Kinds of social relation tooltip: saying hi, going out and breaking up, with None at -1.
 */
namespace Kingdom.Run.Villager.SocialRelation.Display
{
    public enum TooltipType
    {
        None = -1,

        SayHi     = 0,
        GoingOut  = 1,
        BreakUp   = 2
    }
}
