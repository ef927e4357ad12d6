using System;
using System.Collections.Generic;
using MoonSharp.Interpreter;
using UnityEngine;

namespace Beldavik.Console
{
    /// <summary>
    /// The in-game debug console: runs typed Lua lines against the command modules (each a global
    /// under its name, such as "player" and "game"), keeps the messages (its own and the game's log)
    /// and pauses the game while open.
    /// </summary>
    public static class DebugConsole
    {
        private static List<LogMessage> s_messages = new List<LogMessage>();
        private static Script s_script;
        private static bool s_isLocked;
        private static bool s_isMirroring;

        static DebugConsole()
        {
            Application.logMessageReceived += HandleLogMessageReceived;
        }

        public static bool IsOpen { get; private set; }

        /// <summary>
        /// Told when the console opens and closes.
        /// </summary>
        public static IPauseHandler PauseHandler { private get; set; }

        public static IList<LogMessage> Messages
        {
            get { return s_messages.AsReadOnly(); }
        }

        /// <summary>
        /// Opens the console unless it is open or locked.
        /// </summary>
        public static void Open()
        {
            if (IsOpen || s_isLocked)
            {
                return;
            }
            IsOpen = true;
            PauseHandler?.OnDebugConsolePause();
        }

        public static void Close()
        {
            if (!IsOpen)
            {
                return;
            }
            IsOpen = false;
            PauseHandler?.OnDebugConsoleUnpause();
        }

        /// <summary>
        /// While locked the console can't be opened and typed lines are not run; closeConsole
        /// closes it too.
        /// </summary>
        public static void Lock(bool closeConsole)
        {
            s_isLocked = true;
            if (closeConsole)
            {
                Close();
            }
        }

        public static void Unlock()
        {
            s_isLocked = false;
        }

        /// <summary>
        /// Keeps the message and writes it to the game's log.
        /// </summary>
        public static void Log(LogLevel logLevel, string message)
        {
            s_messages.Add(new LogMessage(logLevel, DateTime.Now.ToString("HH:mm:ss"), message));
            s_isMirroring = true;
            if (logLevel == LogLevel.Error)
            {
                Debug.LogError(message);
            }
            else if (logLevel == LogLevel.Warning)
            {
                Debug.LogWarning(message);
            }
            else
            {
                Debug.Log(message);
            }
            s_isMirroring = false;
        }

        public static void LogFormat(LogLevel logLevel, string format, UnityEngine.Object context, params object[] args)
        {
            Log(logLevel, string.Format(format, args));
        }

        /// <summary>
        /// Runs a typed line of Lua; an error in it is logged.
        /// </summary>
        public static void Execute(string line)
        {
            if (s_isLocked)
            {
                Log(LogLevel.Warning, "The console is locked.");
                return;
            }

            s_messages.Add(new LogMessage(LogLevel.Debug, DateTime.Now.ToString("HH:mm:ss"), "> " + line));
            try
            {
                Script.DoString(line);
            }
            catch (InterpreterException e)
            {
                Log(LogLevel.Error, e.DecoratedMessage ?? e.Message);
            }
        }

        /// <summary>
        /// The Lua script with every command module registered and set as a global under its name.
        /// </summary>
        private static Script Script
        {
            get
            {
                if (s_script == null)
                {
                    s_script = new Script();
                    foreach (Type type in typeof(LuaCommandModule).Assembly.GetTypes())
                    {
                        if (type.IsSubclassOf(typeof(LuaCommandModule)) && !type.IsAbstract)
                        {
                            var module = (LuaCommandModule)Activator.CreateInstance(type);
                            module.Register();
                            s_script.Globals[module.Name] = module;
                        }
                    }
                }
                return s_script;
            }
        }

        private static void HandleLogMessageReceived(string message, string stackTrace, LogType type)
        {
            if (s_isMirroring)
            {
                return;
            }
            LogLevel logLevel = type == LogType.Log ? LogLevel.Debug : type == LogType.Warning ? LogLevel.Warning : LogLevel.Error;
            s_messages.Add(new LogMessage(logLevel, DateTime.Now.ToString("HH:mm:ss"), message, stackTrace));
        }
    }
}
