// Replacement for the studio's TPLib library (TPLib.UI.Direction): the side of its target an element is placed on.
namespace TPLib.UI
{
    /// <summary>The game spells some sides in several ways; each spelling is the same side.</summary>
    public enum Direction
    {
        None = 0,
        Left = 1,
        LEFT = Left,
        Top = 2,
        Right = 3,
        RIGHT = Right,
        Bottom = 4,
        BottomCenter = Bottom,
        Center = 5,
        Middle = Center,
    }
}
