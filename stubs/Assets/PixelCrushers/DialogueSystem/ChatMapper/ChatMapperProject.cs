// Stand-in for the Dialogue System's ChatMapperProject: a dialogue project as XML.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PixelCrushers.DialogueSystem.ChatMapper
{
    /// <summary>
    /// A dialogue project kept as an XML file: its title, version and author as attributes, then
    /// its actors and conversations in the dialogue database's own shape.
    /// </summary>
    public class ChatMapperProject
    {
        [XmlAttribute]
        public string Title;

        [XmlAttribute]
        public string Version;

        [XmlAttribute]
        public string Author;

        public List<Actor> Actors = new List<Actor>();
        public List<Conversation> Conversations = new List<Conversation>();
    }
}
