// Stand-in for the Unity engine (UnityEngine.Input, KeyCode): the legacy input answers no key pressed, no axis moved, unless a caller presses keys or moves the mouse through SetKey/SetAxis/mousePosition.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public static class Input
    {
        /// <summary>The frame during which each held key is down.</summary>
        private static readonly Dictionary<KeyCode, int> pressedAtFrame = new Dictionary<KeyCode, int>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>Pointer position in screen pixels, set by the caller that drives the game.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>Presses or releases a key (mouse buttons are Mouse0..Mouse6); a press is "down" during the next frame.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (!pressed)
                pressedAtFrame.Remove(key);
            else if (!GetKey(key))
                pressedAtFrame[key] = Time.frameCount + 1;
        }

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        public static bool GetKey(KeyCode key) => pressedAtFrame.ContainsKey(key);

        public static bool GetKeyDown(KeyCode key) => pressedAtFrame.TryGetValue(key, out int frame) && frame == Time.frameCount;

        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
    }
}
