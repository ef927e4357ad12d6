/*
 * Keeps a list of GameObjectSerializer entries and an ID-keyed dictionary mirroring it, and moves
 * their data to and from a RuntimeStorage. Awake builds the dictionary from the serialized list,
 * and Register and Unregister change both together so lookups match the list. Collect asks each
 * serializer for its data and keeps only non-empty results under the serializer's ID; Restore
 * gives each serializer its entry if one exists. Destroyed is raised from OnDestroy so holders can
 * drop their reference.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Beldavik.Saving
{
    /// <summary>
    /// Awake also runs in the editor, so the lookup table exists for Register and Unregister calls
    /// made outside play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class RuntimeDataCollector : MonoBehaviour, IRuntimeDataCollector, ISceneDataCollector
    {
        public event UnityAction<RuntimeDataCollector> Destroyed;

        [SerializeField]
        private string m_resourceID;
        public string ResourceID
        {
            get
            {
                return m_resourceID;
            }
        }

        [SerializeField]
        private List<GameObjectSerializer> m_serializers;

        private Dictionary<string, GameObjectSerializer> m_lookupTable;
        
        private void Awake()
        {
            Initialize();
        }

        private void OnDestroy()
        {
            if (Destroyed != null)
            {
                Destroyed(this);
            }
        }

        // --------
        private void Initialize()
        {
            // A null list is replaced with an empty one so BuildLookupTable and Register can use
            // it.
            if (m_serializers == null)
            {
                m_serializers = new List<GameObjectSerializer>();
            }
            BuildLookupTable();
        }

        private void BuildLookupTable()
        {
            if (m_lookupTable == null)
            {
                m_lookupTable = new Dictionary<string, GameObjectSerializer>();
            }
            // Cleared so a rebuild starts from the current list instead of adding to old entries.
            m_lookupTable.Clear();

            var count = m_serializers.Count;
            for (int i = 0; i < count; ++i)
            {
                // Dictionary.Add throws if two serializers share an ID, which stops the build and
                // leaves later serializers out of the table.
                m_lookupTable.Add(m_serializers[i].ID, m_serializers[i]);
            }
        }

        // --------
        public bool IsRegistered(GameObjectSerializer serializer)
        {
            // Matches by ID, not by instance: a different serializer with the same ID counts as
            // registered.
            return m_lookupTable.ContainsKey(serializer.ID);
        }

        public GameObjectSerializer GetByID(string serializerID)
        {
            if (m_lookupTable.ContainsKey(serializerID))
            {
                return m_lookupTable[serializerID];
            }
            return null;
        }

        public bool Register(GameObjectSerializer serializer)
        {
            // A duplicate ID is refused with false and the list is left unchanged.
            if (!IsRegistered(serializer))
            {
                m_serializers.Add(serializer);
                m_lookupTable.Add(serializer.ID, serializer);
                return true;
            }
            return false;
        }

        public bool Unregister(GameObjectSerializer serializer)
        {
            if (IsRegistered(serializer))
            {
                m_serializers.Remove(serializer);
                m_lookupTable.Remove(serializer.ID);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pulls data from all associated serializers and returns it as runtime storage.
        /// </summary>
        /// <param name="savePass"></param>
        public RuntimeStorage Collect(SavePass savePass)
        {
            RuntimeStorage storage = new RuntimeStorage();
            foreach (GameObjectSerializer serializer in m_serializers)
            {
                var saveData = serializer.Save(savePass);
                // Null or empty results are skipped, so the storage has no entry for serializers
                // with nothing to save.
                if (saveData != null && !saveData.IsEmpty)
                {
                    storage.Set(serializer, saveData);
                }
            }
            
            return storage;
        }

        /// <summary>
        /// A null storage does nothing, and a serializer without an entry is not loaded and keeps
        /// its current state.
        /// </summary>
        public void Restore(RuntimeStorage saveData)
        {
            if (saveData != null)
            {
                foreach (GameObjectSerializer serializer in m_serializers)
                {
                    GameObjectStorage gameObjectSaveData = saveData.Get(serializer);
                    if(gameObjectSaveData != null)
                    {
                        serializer.Load(gameObjectSaveData);
                    }
                }
            }
        }
    }
}
