// Stand-in for the Dialogue System's Lua class: runs code in one shared MoonSharp environment.
using MoonSharp.Interpreter;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// Runs Lua code in the Dialogue System's environment, which holds the Variable, Actor and Quest tables.
    /// </summary>
    public static class Lua
    {
        /// <summary>
        /// A value returned by Lua. Nil reads as false, 0 and an empty string.
        /// </summary>
        public struct Result
        {
            private readonly DynValue m_value;

            public Result(DynValue value)
            {
                m_value = value;
            }

            public bool AsBool
            {
                get { return m_value != null && m_value.CastToBool(); }
            }

            public int AsInt
            {
                get { return m_value == null ? 0 : (int)(m_value.CastToNumber() ?? 0); }
            }

            public string AsString
            {
                get { return m_value == null || m_value.IsNil() ? string.Empty : m_value.CastToString(); }
            }
        }

        private static Script s_environment;

        internal static Script Environment
        {
            get
            {
                if (s_environment == null)
                    Reset();
                return s_environment;
            }
        }

        /// <summary>
        /// Starts a new environment with empty Variable, Actor and Quest tables.
        /// </summary>
        internal static void Reset()
        {
            s_environment = new Script(CoreModules.Preset_SoftSandbox);
            s_environment.Globals["Variable"] = new Table(s_environment);
            s_environment.Globals["Actor"] = new Table(s_environment);
            s_environment.Globals["Quest"] = new Table(s_environment);
        }

        /// <summary>
        /// Runs the code and returns what it returns. An error is logged, not thrown, and gives nil.
        /// </summary>
        public static Result Run(string luaCode, bool debug = false)
        {
            if (debug)
                Debug.Log(string.Format("{0}: Lua({1})", DialogueDebug.Prefix, luaCode));
            try
            {
                return new Result(Environment.DoString(luaCode));
            }
            catch (InterpreterException e)
            {
                if (DialogueDebug.LogWarnings)
                    Debug.LogError(string.Format("{0}: Lua code '{1}' threw exception '{2}'", DialogueDebug.Prefix, luaCode, e.DecoratedMessage ?? e.Message));
                return new Result(DynValue.Nil);
            }
        }
    }
}
