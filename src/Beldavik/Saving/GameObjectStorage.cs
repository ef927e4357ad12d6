/*
 * Holds per-component save data for one GameObject in a single dictionary that protobuf serializes
 * as one field. Keys come from the component's runtime type, so callers pass the component itself
 * to Set and Get. Set overwrites an existing entry and Get returns null for a missing one.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

namespace Beldavik.Saving
{
    [System.Serializable][ProtoContract]
    public class GameObjectStorage
    {
        [ProtoMember(1)]
        private Dictionary<string, ComponentStorage> m_storage;

        public GameObjectStorage()
        {
            m_storage = new Dictionary<string, ComponentStorage>();
        }

        public bool IsEmpty
        {
            get
            {
                return (m_storage.Count == 0);
            }
        }

        public void Set(Component component, ComponentStorage saveData)
        {
            // Keyed by concrete type: a BoxCollider goes under "UnityEngine.BoxCollider", so two
            // components of the same type on one object share a slot and the later Set wins.
            string key = component.GetType().FullName;
            if (!m_storage.ContainsKey(key))
            {
                m_storage.Add(key, saveData);
            }
            else
            {
                m_storage[key] = saveData;
            }
        }

        public ComponentStorage Get(Component component)
        {
            string key = component.GetType().FullName;
            ComponentStorage result = null;
            if (m_storage.TryGetValue(key, out result))
            {
                return result;
            }
            return null;
        }
    }
}
