/*
 * Maps serializer IDs to GameObjectStorage in a single dictionary that protobuf serializes as one
 * field. Set replaces an entry with the same ID, Get returns null for an unknown ID, and IsEmpty
 * is true when nothing was stored.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Beldavik.Saving
{
    [System.Serializable][ProtoContract]
    public class RuntimeStorage
    {
        [ProtoMember(1)]
        private Dictionary<string, GameObjectStorage> m_storage;

        public RuntimeStorage()
        {
            m_storage = new Dictionary<string, GameObjectStorage>();
        }

        public bool IsEmpty
        {
            get
            {
                return (m_storage.Count == 0);
            }
        }

        public void Set(GameObjectSerializer serializer, GameObjectStorage saveData)
        {
            // Keyed by ID alone, so two serializer objects sharing an ID overwrite each other's
            // data.
            if (!m_storage.ContainsKey(serializer.ID))
            {
                m_storage.Add(serializer.ID, saveData);
            }
            else
            {
                m_storage[serializer.ID] = saveData;
            }
        }

        public GameObjectStorage Get(GameObjectSerializer serializer)
        {
            GameObjectStorage result = null;
            if (m_storage.TryGetValue(serializer.ID, out result))
            {
                return result;
            }
            return null;
        }
    }
}
