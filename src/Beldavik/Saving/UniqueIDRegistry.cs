/*
 * Keeps one registry per scene that maps UniqueID components to distinct string IDs. Two
 * serialized parallel lists hold the pairs: index i of m_items belongs with index i of m_ids. Two
 * dictionaries give lookup by item and by ID; Unity does not serialize them, so they are rebuilt
 * from the lists. Register and ReplaceID hand out IDs, falling back to a generated ID or to null
 * when the requested one is empty or taken. Unregister removes a pair and rebuilds both
 * dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Beldavik.Saving
{
    [ExecuteInEditMode]
    public class UniqueIDRegistry : MonoBehaviour
    {
        [SerializeField]
        private List<UniqueID> m_items;

        [SerializeField]
        private List<string> m_ids;

        /// <summary>
        /// Index into m_items and m_ids for each item, valid only while it matches the lists.
        /// </summary>
        private Dictionary<UniqueID, int> m_itemIndexTable;
        private Dictionary<string, int> m_idIndexTable;

        private static UniqueIDRegistry m_instance;

        #region Unity Messages

        private void Awake()
        {
            if(m_instance == null)
            {
                m_instance = this;
                Initialize();
            }
            else
            {
                Debug.LogError("You can't have more than one Unique ID Registry in the scene");
                // A second registry removes only its own component, and the first one stays the
                // instance returned by Find.
                Destroy(this);
            }
        }

        #endregion

        private void Initialize()
        {
            if(m_items == null)
            {
                m_items = new List<UniqueID>();
            }

            if(m_ids == null)
            {
                m_ids = new List<string>();
            }

            // Both tables are filled with Dictionary.Add, so a repeated item or ID in the
            // serialized lists throws here.
            BuildItemIndexTable();
            BuildIDIndexTable();
        }

        private void BuildItemIndexTable()
        {
            if(m_itemIndexTable == null) 
            {
                m_itemIndexTable = new Dictionary<UniqueID, int>();
            }

            m_itemIndexTable.Clear();
            for(int i = 0; i < m_items.Count; ++i)
            {
                m_itemIndexTable.Add(m_items[i], i);
            }
        }

        private void BuildIDIndexTable()
        {
            if(m_idIndexTable == null)
            {
                m_idIndexTable = new Dictionary<string, int>();
            }

            m_idIndexTable.Clear();
            // The loop runs over m_items.Count but reads m_ids, so it relies on the two lists
            // having equal length.
            for(int i = 0; i < m_items.Count; ++i)
            {
                m_idIndexTable.Add(m_ids[i], i);
            }
        }

        #region Public Interface

        public bool IsRegistered(UniqueID item)
        {
            // An item's Awake may run before the registry's.
            if(m_itemIndexTable == null)
            {
                Initialize();
            }

            return m_itemIndexTable.ContainsKey(item);
        }

        public string GetID(UniqueID item)
        {
            if(m_itemIndexTable.ContainsKey(item))
            {
                return m_ids[m_itemIndexTable[item]];
            }

            return null;
        }

        public UniqueID GetByID(string id)
        {
            if(m_idIndexTable.ContainsKey(id))
            {
                return m_items[m_idIndexTable[id]];
            }

            return null;
        }

        public void Register(UniqueID item, out string newID)
        {
            if(!IsRegistered(item))
            {
                // This overload always generates a new ID for an unregistered item.
                newID = UniqueID.GetUniqueID();

                m_items.Add(item);
                m_ids.Add(newID);

                // Count - 1 is the index of the entry just appended to both lists.
                m_itemIndexTable.Add(item, m_items.Count - 1);
                m_idIndexTable.Add(newID, m_ids.Count - 1);
            }
            else
            {
                newID = GetID(item);
            }
        }

        public void Register(UniqueID item, string desiredID, out string newID)
        {
            if(!IsRegistered(item))
            {
                // The desired ID is used only when it is non-empty and not already in use. For
                // example, asking for an ID held by another item gives a generated ID instead.
                if(!string.IsNullOrEmpty(desiredID) && !m_idIndexTable.ContainsKey(desiredID))
                {
                    newID = desiredID;
                }
                else
                {
                    newID = UniqueID.GetUniqueID();
                }
                
                m_items.Add(item);
                m_ids.Add(newID);

                m_itemIndexTable.Add(item, m_items.Count - 1);
                m_idIndexTable.Add(newID, m_ids.Count - 1);
            }
            else
            {
                // An item that is already registered keeps its ID, and the desired ID is ignored.
                newID = GetID(item);
            }
        }

        public void ReplaceID(UniqueID item, string desiredID, out string newID)
        {
            if(IsRegistered(item) && !string.IsNullOrEmpty(desiredID) && !m_idIndexTable.ContainsKey(desiredID))
            {
                newID = desiredID;
                m_ids[m_itemIndexTable[item]] = newID;
                // The full rebuild removes the old ID key, so that ID becomes available to other
                // items.
                BuildIDIndexTable();
            }
            else
            {
                // Null tells the caller nothing changed: the item is not registered, or the ID is
                // empty or taken.
                newID = null;
            }
        }

        public void Unregister(UniqueID item)
        {
            if(IsRegistered(item))
            {
                int itemIndex = m_itemIndexTable[item];

                m_items.RemoveAt(itemIndex);
                m_ids.RemoveAt(itemIndex);

                // RemoveAt shifts later entries down, so both tables are rebuilt. With items A, B
                // and C, removing B moves C from index 2 to index 1.
                BuildItemIndexTable();
                BuildIDIndexTable();
            }
        }

        public static UniqueIDRegistry Find()
        {
            return m_instance;
        }
    }

    #endregion
}
