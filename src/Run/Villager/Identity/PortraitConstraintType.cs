/*
 * Kinds of portrait constraint. Unlike most enums here, None is 0 rather than -1.
 */
namespace Kingdom.Run.Villager.Identity
{
    public enum PortraitConstraintType
    {
        None         =  0,
        
        Generic      =  1,
        ColorPalette =  2,
        BodyPart     =  3
    }
}
