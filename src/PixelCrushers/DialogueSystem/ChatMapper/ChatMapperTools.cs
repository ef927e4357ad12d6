/*
 * Reads and writes Chat Mapper project XML with an XmlSerializer built for ChatMapperProject. Both
 * Load overloads parse through the reader settings from CreateReaderSettings, while Save writes
 * with no such settings. The TextAsset overload parses the asset's in-memory text, and the string
 * overload opens the named file from disk.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace PixelCrushers.DialogueSystem.ChatMapper
{
    public static class ChatMapperTools
    {

        public static ChatMapperProject Load(TextAsset xmlFile)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ChatMapperProject));
            return serializer.Deserialize(XmlReader.Create(new StringReader(xmlFile.text), CreateReaderSettings())) as ChatMapperProject;
        }

        public static ChatMapperProject Load(string filename)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ChatMapperProject));
            using (StreamReader reader = new StreamReader(filename))
            {
                // The using block disposes the StreamReader once deserialization returns or
                // throws.
                return serializer.Deserialize(XmlReader.Create(reader, CreateReaderSettings())) as ChatMapperProject;
            }
        }

        public static void Save(ChatMapperProject chatMapperProject, string filename)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ChatMapperProject));
            // Passing false overwrites any existing file instead of appending to it, and the text
            // is written as UTF-16.
            StreamWriter writer = new StreamWriter(filename, false, System.Text.Encoding.Unicode);
            serializer.Serialize(writer, chatMapperProject);
            writer.Close();
        }

        private static XmlReaderSettings CreateReaderSettings()
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTD declarations are skipped rather than processed, and with a null resolver no
            // external entities or schemas are fetched.
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            return settings;
        }

    }

}
