// Stand-in for TeamUtility's InputManager: named axes, buttons and keys, read from the engine's input state.
using UnityEngine;

namespace TeamUtility.IO
{
    /// <summary>
    /// Reads the input the host sets: an axis or button by its name, a key by its code.
    /// </summary>
    public static class InputManager
    {
        public static float GetAxis(string axisName)
        {
            return Input.GetAxis(axisName);
        }

        public static bool GetButton(string buttonName)
        {
            return Input.GetButton(buttonName);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return Input.GetButtonDown(buttonName);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Input.GetKeyDown(key);
        }
    }
}
