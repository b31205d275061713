// Replacement for the studio's Framework library (Framework.Display.IFocusable): a UI container that has the player's focus or not (a view, a HUD, a popup).
using System;

namespace Framework.Display
{
    public interface IFocusable
    {
        bool IsFocused { get; }

        /// <summary>Raised when <see cref="IsFocused"/> may have changed.</summary>
        event Action OnFocusChanged;
    }
}
