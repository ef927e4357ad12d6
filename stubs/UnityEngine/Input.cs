// Stand-in for the Unity engine's Input: key, button and mouse state that the host sets (no axes).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, BackQuote = 96,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 304, LeftControl = 306, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9
    }

    public static class Input
    {
        static readonly HashSet<string> s_held = new HashSet<string>(), s_down = new HashSet<string>();

        /// <summary>Stand-in API: presses or releases a key or a named button before the next frame.</summary>
        public static void SetPressed(string keyOrButton, bool pressed)
        {
            keyOrButton = keyOrButton.ToLowerInvariant();
            if (pressed && s_held.Add(keyOrButton)) s_down.Add(keyOrButton);
            if (!pressed) s_held.Remove(keyOrButton);
        }
        /// <summary>Stand-in API: the mouse position the host reports.</summary>
        public static Vector3 mousePosition { get; set; }

        internal static void EndFrame() { s_down.Clear(); }
        internal static void ResetState() { s_held.Clear(); s_down.Clear(); }

        /// <summary>Keys and buttons go by their lower-case names ("escape", "backquote", "inventory").</summary>
        public static bool GetKeyDown(KeyCode key) => GetKeyDown(key.ToString());
        public static bool GetKey(string key) => s_held.Contains(key.ToLowerInvariant());
        public static bool GetKeyDown(string key) => s_down.Contains(key.ToLowerInvariant());
        public static bool GetButton(string name) => GetKey(name);
        public static bool GetButtonDown(string name) => GetKeyDown(name);
        /// <summary>The host sets no axes, so each reads 0.</summary>
        public static float GetAxis(string name) => 0f;
        public static bool GetMouseButton(int button) => s_held.Contains("mouse" + button);
    }
}
