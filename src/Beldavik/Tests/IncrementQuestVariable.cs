/*
 * Adds a fixed step to a Dialogue System Lua variable, clamps the result to a range, and refreshes
 * the quest tracker. When the value actually changes and lands on a bound, that bound's alert is
 * shown if alert is set and its Lua code is run if runLua is set.
 */
using UnityEngine;

namespace Beldavik.Tests
{
    public class IncrementQuestVariable : MonoBehaviour
    {
        public string variableName;
        public int increment;
        public int minValue;
        public int maxValue;
        public bool alert;
        public string alertMessageOnMin;
        public string alertMessageOnMax;
        public bool runLua;
        public bool debugLua;

        [Multiline]
        public string luaCodeOnMin;

        [Multiline]
        public string luaCodeOnMax;

        public void Increment()
        {
            if (string.IsNullOrEmpty(variableName))
            {
                return;
            }
            int current = PixelCrushers.DialogueSystem.DialogueLua.GetVariable(variableName).AsInt;
            // Example: current 4, increment 1 and range 0 to 5 give 5, which differs from 4 and
            // equals maxValue, so the max alert and Lua run. A further call stays at 5 and
            // triggers nothing.
            int increased = Mathf.Clamp(current + increment, minValue, maxValue);
            PixelCrushers.DialogueSystem.DialogueLua.SetVariable(variableName, increased);

            if (current != increased)
            {
                // Min is tested first, so when both bounds are equal only the min alert and Lua
                // run.
                if (increased == minValue)
                {
                    if (alert && !string.IsNullOrEmpty(alertMessageOnMin))
                    {
                        PixelCrushers.DialogueSystem.DialogueManager.ShowAlert(alertMessageOnMin);
                    }
                    if (runLua && !string.IsNullOrEmpty(luaCodeOnMin))
                    {
                        PixelCrushers.DialogueSystem.Lua.Run(luaCodeOnMin, debugLua);
                    }
                }
                else if (increased == maxValue)
                {
                    if (alert && !string.IsNullOrEmpty(alertMessageOnMax))
                    {
                        PixelCrushers.DialogueSystem.DialogueManager.ShowAlert(alertMessageOnMax);
                    }
                    if (runLua && !string.IsNullOrEmpty(luaCodeOnMax))
                    {
                        PixelCrushers.DialogueSystem.Lua.Run(luaCodeOnMax, debugLua);
                    }
                }
            }

            // The tracker is refreshed on every call, even when the value did not change.
            if (Beldavik.UI.UIInterface.Instance != null)
            {
                Beldavik.UI.UIInterface.Instance.QuestTracker.UpdateTracker();
            }
        }
    }
}
