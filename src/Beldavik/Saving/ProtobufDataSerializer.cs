/*
 * Implements the DataSerializer hooks with two encoders: SaveState objects and SaveGame headers go
 * through a protobuf-net RuntimeTypeModel, while DataStorage objects go through a BinaryFormatter
 * whose binder limits which types may be created. The constructor builds both and registers Unity
 * structs on the type model before any call. SaveGame headers are written with a length prefix so
 * a reader can take just the header bytes. FormatID and FormatVersion hand fixed values to the
 * base class.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using ProtoBuf;
using ProtoBuf.Meta;

namespace Beldavik.Saving
{
    public class ProtobufDataSerializer : DataSerializer
    {
        private BinaryFormatter m_binaryFormatter;
        private RuntimeTypeModel m_typeModel;

        private static readonly byte[] FORMAT_ID = 
        { 
            0x89, 0x4E, 0x41, 0x4E, 0x41, 0x57, 0x41, 0x54, 0x41, 0x49, 0x42, 0x0D, 0x0A, 0x1A, 0x0A
        };
        private const byte FORMAT_VERSION = 0x01;

        public ProtobufDataSerializer()
        {
            m_binaryFormatter = new BinaryFormatter();
            // The binder is set before any Deserialize, so every type named in a DataStorage
            // stream goes through BindToType.
            m_binaryFormatter.Binder = new SaveDataBinder();
            // A separate model from TypeModel.Create keeps the Unity struct mappings below off
            // protobuf-net's default model.
            m_typeModel = TypeModel.Create();

            InitializeTypeModel();
        }
        
        protected override byte[] FormatID
        {
            get
            {
                return FORMAT_ID;
            }
        }

        protected override byte FormatVersion
        {
            get
            {
                return FORMAT_VERSION;
            }
        }

        protected override void Serialize(Stream stream, SaveState saveState)
        {
            m_typeModel.Serialize(stream, saveState);
        }

        protected override void Serialize(Stream stream, DataStorage saveData)
        {
            m_binaryFormatter.Serialize(stream, saveData);
        }

        protected override void Deserialize(Stream stream, out SaveState saveState)
        {
            saveState = m_typeModel.Deserialize(stream, null, typeof(SaveState)) as SaveState;
        }

        protected override void Deserialize(Stream stream, out DataStorage saveData)
        {
            saveData = m_binaryFormatter.Deserialize(stream) as DataStorage;
        }

        protected override void WriteSaveGameHeader(BinaryWriter writer, SaveGame saveGame)
        {
            using (MemoryStream tempStream = new MemoryStream())
            {
                // Serialize save game header to temporary stream.
                m_typeModel.Serialize(tempStream, saveGame);
                // The header is serialized to memory first so its byte length is known before
                // anything reaches the writer.
                byte[] bytes = tempStream.ToArray();

                // Write serialized save game header to main output.
                writer.Write(bytes.Length);
                // The layout is a 4-byte Int32 length followed by the bytes: a 40-byte header
                // takes 44 bytes.
                writer.Write(bytes);
            }
        }

        protected override SaveGame ReadSaveGameHeader(BinaryReader reader)
        {
            // Reads exactly the recorded length, leaving the reader at the first byte after the
            // header.
            int bytesLength = reader.ReadInt32();
            using(MemoryStream tempStream = new MemoryStream(reader.ReadBytes(bytesLength)))
            {
                return m_typeModel.Deserialize(tempStream, null, typeof(SaveGame)) as SaveGame;
            }
        }

        private void InitializeTypeModel()
        {
            // Unity structs carry no ProtoContract, so their fields are mapped by hand with
            // default behaviour off; tags 1 to 4 are what appear in saved bytes and must stay the
            // same for existing saves to read back.
            m_typeModel.Add(typeof(Vector3), false)
                .Add(1, "x").Add(2, "y").Add(3, "z");

            m_typeModel.Add(typeof(Vector2), false)
                .Add(1, "x").Add(2, "y");

            m_typeModel.Add(typeof(Quaternion), false)
                .Add(1, "x").Add(2, "y").Add(3, "z").Add(4, "w");

            m_typeModel.Add(typeof(Color), false)
                .Add(1, "r").Add(2, "g").Add(3, "b").Add(4, "a");

            // Rect is mapped through its private backing field names rather than its properties.
            m_typeModel.Add(typeof(Rect), false)
                .Add(1, "m_XMin").Add(2, "m_YMin").Add(3, "m_Width").Add(4, "m_Height");
        }

        // Restricts binary deserialization to the game's own types, Unity types and basic collections.
        internal sealed class SaveDataBinder : SerializationBinder
        {
            /// <summary>
            /// typeName and assemblyName together form an assembly-qualified name; an unresolvable
            /// or disallowed type throws, which ends the whole BinaryFormatter.Deserialize call.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Type not allowed in save data: " + typeName);
                }
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by element type, recursively: int[][] comes down to int.
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }
                // Delegates are rejected before the assembly test, so they fail even when defined
                // in an allowed assembly.
                if (typeof(Delegate).IsAssignableFrom(type) || type.FullName == "System.DelegateSerializationHolder")
                {
                    return false;
                }
                // Every generic argument must pass: Dictionary<string, Action> fails because
                // Action is a delegate; after that the generic type's own assembly is still
                // checked below.
                if (type.IsGenericType)
                {
                    foreach (Type argument in type.GetGenericArguments())
                    {
                        if (!IsAllowed(argument))
                        {
                            return false;
                        }
                    }
                }

                Assembly assembly = type.Assembly;
                // Every type from the assembly holding DataStorage is accepted.
                if (assembly == typeof(DataStorage).Assembly)
                {
                    return true;
                }
                // Any assembly whose name begins with "UnityEngine" is accepted in full.
                if (assembly.GetName().Name.StartsWith("UnityEngine"))
                {
                    return true;
                }
                // The core library and the assembly holding Uri are only partly accepted:
                // System.Int32 passes, a type in System.IO does not.
                if (assembly == typeof(object).Assembly || assembly == typeof(Uri).Assembly)
                {
                    return type.Namespace == "System"
                        || type.Namespace == "System.Collections"
                        || type.Namespace == "System.Collections.Generic";
                }
                return false;
            }
        }
    }
}
