// Stand-in for the Dialogue System's Sequencer: parses a sequence and runs its commands by name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// Plays sequences such as "Speak(hello); LockPlayer()". Each command Name(a, b) becomes a
    /// SequencerCommandName component on this object with the parameters a and b; it starts on the
    /// next frame. The sequence plays until every one of its commands has stopped.
    /// </summary>
    public class Sequencer : MonoBehaviour
    {
        private static readonly Dictionary<string, Type> s_commandTypes = new Dictionary<string, Type>();

        private readonly List<SequencerCommand> m_commands = new List<SequencerCommand>();

        internal Transform Speaker { get; private set; }

        internal Transform Listener { get; private set; }

        internal bool IsPlaying
        {
            get { return m_commands.Exists(c => c != null); }
        }

        internal void PlaySequence(string sequence, Transform speaker, Transform listener)
        {
            Speaker = speaker;
            Listener = listener;
            if (string.IsNullOrEmpty(sequence))
                return;

            foreach (string part in sequence.Split(';'))
            {
                string command = part.Trim();
                if (command.Length == 0)
                    continue;
                int open = command.IndexOf('(');
                int close = command.LastIndexOf(')');
                if (open <= 0 || close < open)
                {
                    if (DialogueDebug.LogWarnings) Debug.LogWarning(string.Format("{0}: Sequencer: Can't parse '{1}'", DialogueDebug.Prefix, command));
                    continue;
                }
                string name = command.Substring(0, open).Trim();
                string arguments = command.Substring(open + 1, close - open - 1).Trim();
                Type type = FindCommandType(name);
                if (type == null)
                {
                    if (DialogueDebug.LogWarnings) Debug.LogWarning(string.Format("{0}: Sequencer: Can't find a sequencer command named {1}()", DialogueDebug.Prefix, name));
                    continue;
                }
                var sequencerCommand = (SequencerCommand)gameObject.AddComponent(type);
                sequencerCommand.Initialize(this, arguments.Length == 0 ? new string[0] : arguments.Split(',').Select(a => a.Trim()).ToArray());
                m_commands.Add(sequencerCommand);
            }
        }

        internal void OnCommandStopped(SequencerCommand command)
        {
            m_commands.Remove(command);
            Destroy(command);
        }

        /// <summary>
        /// Finds the class SequencerCommand&lt;name&gt; among the game's scripts.
        /// </summary>
        private static Type FindCommandType(string name)
        {
            Type type;
            if (!s_commandTypes.TryGetValue(name, out type))
            {
                type = typeof(SequencerCommand).Assembly.GetTypes().FirstOrDefault(t => t.Name == "SequencerCommand" + name && typeof(SequencerCommand).IsAssignableFrom(t));
                s_commandTypes[name] = type;
            }
            return type;
        }
    }
}
