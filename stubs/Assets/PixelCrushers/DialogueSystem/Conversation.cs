// Stand-in for the Dialogue System's Conversation: a titled list of lines played in order.
using System;
using System.Collections.Generic;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// Lines played in order. Lines whose actor is the conversation's actor are spoken by the one
    /// who starts it (the player); all others by the conversant.
    /// </summary>
    [Serializable]
    public class Conversation
    {
        public string title;
        public string actor;
        public List<DialogueEntry> entries = new List<DialogueEntry>();
    }
}
