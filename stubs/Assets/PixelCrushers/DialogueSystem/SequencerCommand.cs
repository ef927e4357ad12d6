// Stand-in for the Dialogue System's SequencerCommand: the base of the components a sequence runs.
using System;
using System.Globalization;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// A command of a sequence. The Sequencer adds it to its object with the command's parameters;
    /// the command does its work (usually in Start) and calls Stop when it is done.
    /// </summary>
    public class SequencerCommand : MonoBehaviour
    {
        private Sequencer m_sequencer;
        private string[] m_parameters;

        internal void Initialize(Sequencer sequencer, string[] parameters)
        {
            m_sequencer = sequencer;
            m_parameters = parameters;
        }

        protected string GetParameter(int i, string defaultValue = null)
        {
            return i < m_parameters.Length ? m_parameters[i] : defaultValue;
        }

        protected float GetParameterAsFloat(int i, float defaultValue = 0f)
        {
            float value;
            return float.TryParse(GetParameter(i), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>
        /// "speaker" and "listener" name the line's participants; any other name is looked up as a
        /// GameObject. An empty name, or one that finds nothing, gives defaultSubject.
        /// </summary>
        protected Transform GetSubject(string specifier, Transform defaultSubject = null)
        {
            if (string.IsNullOrEmpty(specifier))
                return defaultSubject;
            if (string.Equals(specifier, "speaker", StringComparison.OrdinalIgnoreCase))
                return m_sequencer.Speaker;
            if (string.Equals(specifier, "listener", StringComparison.OrdinalIgnoreCase))
                return m_sequencer.Listener;
            GameObject subject = GameObject.Find(specifier);
            return subject != null ? subject.transform : defaultSubject;
        }

        /// <summary>
        /// Ends the command: it is removed, and the sequence ends once all its commands have ended.
        /// </summary>
        protected void Stop()
        {
            m_sequencer.OnCommandStopped(this);
        }
    }
}
