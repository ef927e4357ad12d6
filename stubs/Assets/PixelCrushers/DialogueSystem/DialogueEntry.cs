// Stand-in for the Dialogue System's DialogueEntry: one line of a conversation.
using System;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// One line: who says it, the text, the sequence played with it, and Lua code run when it shows.
    /// </summary>
    [Serializable]
    public class DialogueEntry
    {
        public string actor;
        public string text;
        public string sequence;
        public string script;
    }
}
