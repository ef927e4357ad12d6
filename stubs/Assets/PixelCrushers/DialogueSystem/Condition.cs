// Stand-in for the Dialogue System's Condition: Lua conditions that must all hold.
using System;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// True when every Lua condition (such as "Variable['Wolves'] >= 3") is true; true when there
    /// are none.
    /// </summary>
    [Serializable]
    public class Condition
    {
        public string[] luaConditions = new string[0];

        public bool IsTrue(Transform interactor)
        {
            foreach (string luaCondition in luaConditions)
            {
                if (!Lua.Run("return " + luaCondition).AsBool)
                    return false;
            }
            return true;
        }
    }
}
