// Stand-in for the Dialogue System's built-in SendMessage() sequencer command.
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    /// <summary>
    /// SendMessage(methodName, [arg], [subject]): sends the message, with the argument when one is
    /// given, to the subject (the speaker when none is named), and ends at once.
    /// </summary>
    public class SequencerCommandSendMessage : SequencerCommand
    {
        public void Start()
        {
            string methodName = GetParameter(0);
            string argument = GetParameter(1);
            Transform subject = GetSubject(GetParameter(2), GetSubject("speaker"));
            if (subject != null)
            {
                if (string.IsNullOrEmpty(argument))
                    subject.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
                else
                    subject.SendMessage(methodName, argument, SendMessageOptions.DontRequireReceiver);
            }
            Stop();
        }
    }
}
