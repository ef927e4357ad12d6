/*
 * Holds a string ID for a GameObject and keeps it in step with an optional UniqueIDRegistry, which
 * may reject or replace a requested ID. The instance joins its registry on Awake and leaves it on
 * OnDestroy, in edit mode as well. Changing Registry moves the instance from the old registry to
 * the new one.
 */
using UnityEngine;

namespace Beldavik.Saving
{
    [ExecuteInEditMode]
    public class UniqueID : MonoBehaviour
    {
        [SerializeField]
        [ReadOnlyValue("ID")]
        private string m_id;

        [SerializeField]
        private UniqueIDRegistry m_registry;

        #region Public Interface

        public string ID
        {
            get { return m_id; }
            set
            {
                // Null or empty values are ignored, so the current ID stays.
                if(!string.IsNullOrEmpty(value))
                {
                    if(m_registry != null)
                    {
                        string newID = null;
                        // The registry returns null when the value is already taken or this item
                        // is not registered, and then m_id is left unchanged.
                        m_registry.ReplaceID(this, value, out newID);

                        if(newID != null)
                        {
                            m_id = newID;
                        }
                    }
                    else
                    {
                        m_id = value;
                    }
                }
            }
        }

        public UniqueIDRegistry Registry
        {
            get { return m_registry; }
            set 
            {
                if(value != m_registry)
                {
                    // Leaving the old registry first frees the ID there. AddToRegistry then tries
                    // to keep the same ID in the new registry.
                    RemoveFromRegistry();
                    m_registry = value;
                    AddToRegistry();
                }
            }
        }

        #endregion

        #region Unity Messages

        protected virtual void Awake()
        {
            AddToRegistry();
        }

        protected virtual void OnDestroy()
        {
            RemoveFromRegistry();
        }

        #endregion

        #region Private Functions

        private void AddToRegistry()
        {
            if(m_registry != null)
            {
                // Passing m_id as the desired ID keeps it when it is free. Otherwise the registry
                // writes a newly generated ID back into m_id.
                m_registry.Register(this, m_id, out m_id);
            }
        }

        private void RemoveFromRegistry()
        {
            if(m_registry != null)
            {
                m_registry.Unregister(this);
            }
        }

        #endregion

        #region Static Functions

        public static string GetUniqueID()
        {
            return Utility.GetUniqueID();
        }

        #endregion
    }
}
