// Replacement for the studio's Framework library (Framework.Display.ICanBeDirty): a display that must refresh once it can.
namespace Framework.Display
{
    public interface ICanBeDirty
    {
        /// <summary>True when the display is out of date and waits for a refresh.</summary>
        bool IsDirty { get; set; }
    }
}
