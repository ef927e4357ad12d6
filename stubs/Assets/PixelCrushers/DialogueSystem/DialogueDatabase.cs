// Stand-in for the Dialogue System's DialogueDatabase asset: actors, quests and conversations, loaded as data.
using System.Collections.Generic;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// The dialogue data the Dialogue Manager plays, read from Resources as JSON.
    /// </summary>
    public class DialogueDatabase : ScriptableObject
    {
        public List<Actor> actors = new List<Actor>();
        public List<Quest> quests = new List<Quest>();
        public List<Conversation> conversations = new List<Conversation>();

        internal Conversation GetConversation(string title)
        {
            return conversations.Find(c => c.title == title);
        }
    }
}
