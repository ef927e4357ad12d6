using System.IO;
using System.Linq;
using System.Text;

namespace Beldavik.Saving
{
    /// <summary>
    /// Writes and reads the game's data in one format. A save is the format's id and version, the
    /// save game's header, then the state; a data storage is the id and version, then the storage.
    /// Reading refuses data that starts with another format's id or another version.
    /// </summary>
    public abstract class DataSerializer
    {
        protected abstract byte[] FormatID { get; }
        protected abstract byte FormatVersion { get; }

        protected abstract void Serialize(Stream stream, SaveState saveState);
        protected abstract void Serialize(Stream stream, DataStorage saveData);
        protected abstract void Deserialize(Stream stream, out SaveState saveState);
        protected abstract void Deserialize(Stream stream, out DataStorage saveData);
        protected abstract void WriteSaveGameHeader(BinaryWriter writer, SaveGame saveGame);
        protected abstract SaveGame ReadSaveGameHeader(BinaryReader reader);

        public void Write(Stream stream, SaveGame saveGame, SaveState saveState)
        {
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                WriteFormat(writer);
                WriteSaveGameHeader(writer, saveGame);
            }
            Serialize(stream, saveState);
        }

        /// <summary>
        /// The header of a save in this format, or null for anything else. The stream is left at
        /// the state.
        /// </summary>
        public SaveGame ReadHeader(Stream stream)
        {
            using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                return ReadFormat(reader) ? ReadSaveGameHeader(reader) : null;
            }
        }

        /// <summary>
        /// The state of a save in this format, or null for anything else.
        /// </summary>
        public SaveState ReadState(Stream stream)
        {
            SaveState saveState = null;
            if (ReadHeader(stream) != null)
            {
                Deserialize(stream, out saveState);
            }
            return saveState;
        }

        public void Write(Stream stream, DataStorage saveData)
        {
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                WriteFormat(writer);
            }
            Serialize(stream, saveData);
        }

        /// <summary>
        /// The data storage in this format, or null for anything else.
        /// </summary>
        public DataStorage ReadStorage(Stream stream)
        {
            DataStorage saveData = null;
            using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                if (ReadFormat(reader))
                {
                    Deserialize(stream, out saveData);
                }
            }
            return saveData;
        }

        private void WriteFormat(BinaryWriter writer)
        {
            writer.Write(FormatID);
            writer.Write(FormatVersion);
        }

        private bool ReadFormat(BinaryReader reader)
        {
            return reader.ReadBytes(FormatID.Length).SequenceEqual(FormatID) && reader.BaseStream.ReadByte() == FormatVersion;
        }
    }
}
