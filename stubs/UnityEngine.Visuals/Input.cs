// Stand-in for the Unity engine (UnityEngine.Input, KeyCode): the legacy input device; there is no keyboard, mouse or gamepad here, so no key is pressed and no axis moved.
namespace UnityEngine
{
    public enum KeyCode
    {
        P = 112,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftControl = 306,
    }

    public static class Input
    {
        /// <summary>No pointer: the screen's origin.</summary>
        public static Vector3 mousePosition => Vector3.zero;

        public static bool GetKey(KeyCode key) => false;

        public static bool GetKeyDown(KeyCode key) => false;

        public static bool GetMouseButtonDown(int button) => false;

        public static float GetAxis(string axisName) => 0f;
    }
}
