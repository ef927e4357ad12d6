/*
 * Writes and reads save data with a .NET BinaryFormatter for the DataSerializer base class. The
 * base class gets this class's fixed signature bytes and version number through FormatID and
 * FormatVersion. The constructor builds one formatter, sets its binder and registers surrogates
 * for six Unity value types. Every Serialize, Deserialize and header method then uses that same
 * formatter. The SaveGame header is written as a length-prefixed block, so it can be read without
 * reading the data after it.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Beldavik.Serialization.BinaryFormatter;
using UnityEngine;

namespace Beldavik.Saving
{
    public class StandardDataSerializer : DataSerializer
    {
        private const byte FORMAT_VERSION = 1;

        private BinaryFormatter m_binaryFormatter;

        public StandardDataSerializer()
        {
            m_binaryFormatter = new BinaryFormatter();
            // The binder is used when the formatter resolves type names during deserialization.
            // Setting it here means every Deserialize and ReadSaveGameHeader call resolves types
            // through the same binder.
            m_binaryFormatter.Binder = new ProtobufDataSerializer.SaveDataBinder();
            CreateTypeSurrogates();
        }

        /// <summary>
        /// Fixed signature bytes returned by FormatID, kept as one shared static array.
        /// </summary>
        private static byte[] FORMAT_ID = new byte[]{ 0x89, (byte)'N', (byte)'A', (byte)'N', (byte)'A', (byte)'W', (byte)'A', (byte)'T', (byte)'A', (byte)'I', (byte)'A', 0x0D, 0x0A, 0x1A, 0x0A };
        /// <see cref="DataSerializer.FormatID"/>
        protected override byte[] FormatID
        {
            get { return FORMAT_ID; }
        }

        /// <see cref="DataSerializer.FormatVersion"/>
        protected override byte FormatVersion
        {
            get { return FORMAT_VERSION; }
        }

        /// <see cref="DataSerializer.Serialize(Stream, SaveState)"/>
        protected override void Serialize(Stream stream, SaveState saveState)
        {
            m_binaryFormatter.Serialize(stream, saveState);
        }

        /// <see cref="DataSerializer.Serialize(Stream, DataStorage)"/>
        protected override void Serialize(Stream stream, DataStorage saveData)
        {
            m_binaryFormatter.Serialize(stream, saveData);
        }

        /// <see cref="DataSerializer.Deserialize(Stream, out SaveState)"/>
        protected override void Deserialize(Stream stream, out SaveState saveState)
        {
            // The as cast gives null instead of throwing when the stream holds an object of
            // another type.
            saveState = m_binaryFormatter.Deserialize(stream) as SaveState;
        }

        /// <see cref="DataSerializer.Deserialize(Stream, out DataStorage)"/>
        protected override void Deserialize(Stream stream, out DataStorage saveData)
        {
            saveData = m_binaryFormatter.Deserialize(stream) as DataStorage;
        }

        /// <see cref="DataSerializer.WriteSaveGameHeader(BinaryWriter, SaveGame)"/>
        protected override void WriteSaveGameHeader(BinaryWriter writer, SaveGame saveGame)
        {
            using(MemoryStream stream = new MemoryStream())
            {
                // The header is serialized into a separate buffer first, so its byte length is
                // known before anything goes to the writer.
                m_binaryFormatter.Serialize(stream, saveGame);

                byte[] bytes = stream.ToArray();

                // BinaryWriter writes the length as a 4-byte little-endian int, so a 200-byte
                // header takes 204 bytes in the output.
                writer.Write(bytes.Length);
                writer.Write(bytes);
            }
        }

        /// <see cref="DataSerializer.ReadSaveGameHeader(BinaryReader)"/>
        protected override SaveGame ReadSaveGameHeader(BinaryReader reader)
        {
            int length = reader.ReadInt32();

            // Only the declared number of bytes is read into the buffer, which leaves the reader
            // just after the header.
            using(MemoryStream stream = new MemoryStream(reader.ReadBytes(length)))
            {
                return m_binaryFormatter.Deserialize(stream) as SaveGame;
            }
        }

        private void CreateTypeSurrogates()
        {
            SurrogateSelector selector = new SurrogateSelector();

            // StreamingContextStates.All makes each surrogate apply in any streaming context the
            // formatter uses.
            selector.AddSurrogate(typeof(Color), new StreamingContext(StreamingContextStates.All), new ColorSurrogate());
            selector.AddSurrogate(typeof(Color32), new StreamingContext(StreamingContextStates.All), new Color32Surrogate());
            selector.AddSurrogate(typeof(Vector3), new StreamingContext(StreamingContextStates.All), new Vector3Surrogate());
            selector.AddSurrogate(typeof(Vector2), new StreamingContext(StreamingContextStates.All), new Vector2Surrogate());
            selector.AddSurrogate(typeof(Quaternion), new StreamingContext(StreamingContextStates.All), new QuaternionSurrogate());
            selector.AddSurrogate(typeof(Rect), new StreamingContext(StreamingContextStates.All), new RectSurrogate());

            m_binaryFormatter.SurrogateSelector = selector;
        }
    }
}
